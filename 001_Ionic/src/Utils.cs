/*
 * Formats BigInteger amounts for display. Values of a million or more become a whole quotient, up
 * to two decimals and a suffix from M to Qu; smaller values are printed in full.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Utils
{
    static public BigInteger million = new BigInteger("1000000");
    static public BigInteger billion = new BigInteger("1000000000");
    static public BigInteger trillion = new BigInteger("1000000000000");
    static public BigInteger quadrillion = new BigInteger("1000000000000000");
    static public BigInteger quintillion = new BigInteger("1000000000000000000");
    static public BigInteger sextillion = new BigInteger("1000000000000000000000");
    static public BigInteger septillion = new BigInteger("1000000000000000000000000");

    /// <summary>
    /// Sorted ascending by threshold, so walking it from the last index tries the largest suffix
    /// first.
    /// </summary>
    static readonly SortedDictionary<long, string> abbrevations = new SortedDictionary<long, string>
   {
        {1000000L, "M"},
        {1000000000L, "B"},
        {1000000000000L, "T"},
        {1000000000000000L,"Qa"},
        {1000000000000000000L,"Qu"}
   };

    public static string GetFormattedCost(BigInteger bigInt)
    {
        return AbbreviateNumber(bigInt);
    }

    public static string AbbreviateNumber(BigInteger number)
    {
        for (int i = abbrevations.Count - 1; i >= 0; i--)
        {
            var pair = abbrevations.ElementAt(i);
            if (number >= pair.Key)
            {
                BigInteger quotient = number / pair.Key;
                BigInteger remainder = number - quotient * pair.Key;
                string val = remainder.ToString();

                if (val.Length > 0)
                {
                    // Left-pads the remainder with zeros to one digit less than the threshold's
                    // length, so its first two characters are the first two decimal places; e.g.
                    // 1,050,000 leaves 50000, padded to 050000.
                    var diff = pair.Key.ToString().Length - 1 - val.Length;
                    for (int j = 0; j < diff; j++)
                    {
                        val = val.Insert(0, "0");
                    }

                    // Two zero decimals drop the fraction (2,000,000 gives 2M), a zero second
                    // decimal keeps one (1,500,000 gives 1.5M), otherwise two are kept (1,250,000
                    // gives 1.25M, 1,050,000 gives 1.05M).
                    if (val[0] == '0' && val[1] == '0')
                    {
                        val = string.Empty;
                    }
                    else if (val[1] == '0')
                        val = "." + val.Substring(0, 1);
                    else
                        val = "." + val.Substring(0, 2);
                }
                   
              
                return quotient.ToString() +  val + pair.Value;
            }
        }

        // Below one million no suffix applies.
        return number.ToString();
    }


}
