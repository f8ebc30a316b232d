/*
 * Editor-created asset holding a bidder's portrait, a list of dialogue lines and a list of profile
 * names.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BidderProfileData", menuName = "Data/Bidder Profile Data")]
public class BidderProfileData : ScriptableObject
{
    public Sprite profileImage;
    public List<string> dialogues = new List<string>();
    public List<string> profileName;
}
