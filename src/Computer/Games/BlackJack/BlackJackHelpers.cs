/*
 * Maps each chip denomination to its dollar value. Any type not listed yields 0. The chip panel,
 * the table chips and the controller all price chips through this.
 */
namespace Computer.Games.BlackJack
{
    using TMPro;
    using UnityEngine;

    public static class BlackJackHelpers
    {
        public static int GetChipValue(ChipType chipType)
        {
            return chipType switch
                   {
                       ChipType.One => 1,
                       ChipType.Five => 5,
                       ChipType.Ten => 10,
                       ChipType.Twenty => 20,
                       ChipType.Fifty => 50,
                       ChipType.Hundred => 100,
                       ChipType.FiveHundred => 500,
                       _ => 0
                   };
        }
    }
}
