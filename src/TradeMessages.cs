/*
 * Serializable wrapper around a list of message strings.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class TradeMessages
    {
        public List<string> messages = new List<string>();
    }
