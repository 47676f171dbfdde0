/*
 * Formats BigInteger values for TextMeshPro labels and shortens large ones with suffixes: K, M, B
 * and T, then doubled letters from aa to zz.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ExtensionMethods
{
    /// <summary>
    /// Entry n stands for 1000 to the power n+1. Past zz a counter is appended, so the power after
    /// zz reads zz1.
    /// </summary>
    public static List<string> shortcuts = new List<string>
    {
        "K", "M", "B", "T",
        "aa", "bb", "cc", "dd", "ee", "ff", "gg", "hh", "ii", "jj", "kk", "ll", "mm",
        "nn", "oo", "pp", "qq", "rr", "ss", "tt", "uu", "vv", "ww", "xx", "yy", "zz"
    };
    public static void SetNumber(this TextMeshProUGUI txt, BigInteger num)
    {
        txt.text = GetText(num);
    }
    public static void SetNumber(this TextMeshPro txt, BigInteger num)
    {
        txt.text = GetText(num);
    }
    public static string GetText(this BigInteger num)
    {
        // Values up to 10000 are printed in full, so 9999 stays 9999 and does not become 9.99K.
        if(num > 10000)
        {
            long div = 1000;
            BigInteger reminder = 0;
            int shortcutIndex = 0;
            // Only the remainder of the last division is kept, and it supplies the digits after
            // the point. For example, 1234567 ends with num 1, remainder 234 and index 2, and is
            // shown as 1.23M.
            while (num >= 1000)
            {
                reminder = num % div;
                num = num / div;
                shortcutIndex++;
            }
            string remminderString = reminder.ToString();
            int len = remminderString.Length;
            for(int i = 0; i < 3 - len; ++i)
            {
                remminderString = remminderString.Insert(0, "0");
            }
            string shortcut = "";
            if(shortcutIndex - 1 >= shortcuts.Count)
            {
                shortcut = shortcuts[shortcuts.Count - 1] + (shortcutIndex - shortcuts.Count).ToString();
            }
            else
            {
                shortcut = shortcuts[shortcutIndex - 1];
            }
            remminderString = remminderString.Substring(0, 2);
            if(remminderString == "00")
            {
                return num.ToString() + shortcut;
            }
            return num.ToString() + "." + remminderString.Substring(0, 2)  + shortcut;
        }
        else
        {
            return num.ToString();
        }

    }
}
