/*
 * Formats digits typed into a TextMeshPro input field as a phone number of the form "(555)
 * 123-4567". Each call rejects a non-digit by returning the null character. Otherwise it picks the
 * case matching the current text length, adds the digit together with any bracket, space or dash
 * due at that point, and moves the caret past what was added. Text of 14 or more characters is
 * left unchanged.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // This logs to the console on every keystroke.
            Debug.Log("Trying to validate...");
            // Check for valid characters

            if (ch < '0' || ch > '9')   // Only the numeric values are admissible.
                return (char)0;

            int length = text.Length;

            // The loop runs through every case up to the current length, and the caret is set in
            // each, so the case equal to the length sets the final caret and adds the text. Text
            // longer than 13 characters only runs cases 0 to 13, so the caret ends at 14 and
            // nothing is added.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:  // Validate the First character
                        {
                            // Typing into empty text starts the number with an opening bracket:
                            // '5' gives "(5" with the caret at 2.
                            if (i == length)
                                text = "(" + ch;

                            pos = 2;
                            break;
                        }
                    case 1: // Validate 2nd character.
                        {
                            if (i == length)
                                text += ch;

                            pos = 2;
                            break;
                        }
                    case 2: // Validate 3rd character.
                        {
                            if (i == length)
                                text += ch;

                            pos = 3;
                            break;
                        }
                    case 3: // Validate 4th character.
                        {
                            // At length 3, for example "(55", adding '5' closes the area code:
                            // "(555) " with the caret at 6.
                            if (i == length)
                                text += ch + ") ";

                            pos = 6;
                            break;
                        }
                    case 4: // Validate 5th character.
                        {
                            // Cases 4 and 5 add the missing separator themselves when the text
                            // reaches these lengths without it.
                            if (i == length)
                                text += ") " + ch;

                            pos = 7;
                            break;
                        }
                    case 5: // Validate 6th character.
                        {
                            if (i == length)
                                text += " " + ch;

                            pos = 7;
                            break;
                        }
                    case 6: // Validate 7th character.
                        {
                            if (i == length)
                                text += ch;

                            pos = 7;
                            break;
                        }
                    case 7: // Validate 8.
                        {
                            if (i == length)
                                text += ch;

                            pos = 8;
                            break;
                        }
                    case 8: // Validate 9.
                        {
                            // At length 8, for example "(555) 12", adding '3' gives "(555) 123-"
                            // with the caret at 10, ready for the last four digits.
                            if (i == length)
                                text += ch + "-";

                            pos = 10;
                            break;
                        }
                    case 9: // Validate 10.
                        {
                            // Case 9 adds the dash before the digit when the text reaches length 9
                            // without it.
                            if (i == length)
                                text += "-" + ch;

                            pos = 11;
                            break;
                        }
                    case 10: // Validate 11.
                        {
                            if (i == length)
                                text += ch;

                            pos = 11;
                            break;
                        }
                    case 11:
                        {
                            if (i == length)
                                text += ch;

                            pos = 12;
                            break;
                        }
                    case 12: // Validate 13.
                        {
                            if (i == length)
                                text += ch;
                            pos = 13;
                            break;
                        }
                    case 13: // Validate 14.
                        {
                            if (i == length)
                                text += ch;

                            // The fourteenth character completes "(555) 123-4567". Later digits
                            // still pass the check and are returned, but the text is not changed.
                            pos = 14;
                            break;
                        }
                }
            }

            return ch;
        }
    }
}
