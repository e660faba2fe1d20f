using System;
using UnityEngine;


namespace meldenex.utils
{
    public static class Formater
    {
        #region NumberSuffixes
        static string Space = " ";
        static string FormatE2 = "E2";
        static string FormatE3 = "E3";
        static string[] Separator = new string[] { "e+" };//Separator to split our formatted number

        //Word suffixes from the first until the supossed last suffix hit by a value sent in FormatNumber
        static string[] wordSuffixes = new string[]{
            "Million",
            "Billion",
            "Trillion",
            "Quadrillion",
            "Quintillion",
            "Sextillion",
            "Septillion",
            "Octillion",
            "Nonillion",
            "Decillion",
            "Undecillion",
            "Duodecillion",
            "Tredecillion",
            "Quattuordecillion",
            "Quindecillion",
            "Sexdecillion",
            "Septdecillion",
            "Octodecillion",
            "Novemdecillion",
            "Vigintillion",
            "Unvigintillion",
            "Duovigintillion",
            "Trevigintillion",
            "Quattuorvigintillion",
            "Quinvigintillion",
            "Sexvigintillion",
            "Septvigintillion",
            "Octovigintillion",
            "Novemvigintillion",
            "Trigintillion",
            "Untrigintillion",
            "Duotrigintillion",
            "Tretrigintillion",
            "Quattuortrigintillion",
            "Quintrigintillion",
            "Sextrigintillion",
        };
        static string[] wordSuffixesShort = new string[]{
            "M",
            "B",
            "T",
            "Qu",
            "Qi",
            "Sx",
            "Sp",
            "Oc",
            "No",
            "De",
            "UD",
            "DD",
            "TD",
            "QuD",
            "QiD",
            "SxD",
            "SpD",
            "OcD",
            "NoD",
            "Vi",
            "Un",
            "DV",
            "TV",
            "QuV",
            "QiV",
            "SxV",
            "SpV",
            "OcV",
            "NoV",
            "Tr",
            "UT",
            "DT",
            "TT",
            "QuT",
            "QiT",
            "SxT",
        };
        #endregion

        public static string FormatKilo(double value)
        {
            if (value < 1000)
                return value.ToString();

            double newval = value / 1000;
            return (newval) + "k";
        }

        //Main Formater function
        public static string FormatNumber(this double value, bool shortSuffix = false)
        {
            string number = string.Empty;
            string suffix = string.Empty;
            if (value < 1000000)
            {
                number = Mathf.FloorToInt((float)value).ToString();
                suffix = string.Empty;
            }
            else if (value < 1E111)
            {
                //If the value to format is less than the minimum e notation string ("1E111")
                //We use the E notation to get the components information
                string notation = value.ToString(FormatE3);
                //To obtain the exponent number we then split our E notation string by the Separator "e+"
                string[] components = notation.ToLower().Split(Separator, StringSplitOptions.None);
                //Parse the split strings to the needed types
                double realnumber = Convert.ToDouble(components[0]);
                int realexponent = Convert.ToInt32(components[1]);
                int wordSuffixIndex = realexponent / 3; //This number will be the index to search the word notation array
                if(shortSuffix)
                    suffix = wordSuffixesShort[wordSuffixIndex - 2];//We do minus 2 because we start at the 1E6 value so the first suffix is [Million] at index 0
                else
                    suffix = wordSuffixes[wordSuffixIndex - 2];

                int remainder = realexponent % 3;
                double displayNumber = realnumber * Math.Pow(10, remainder);
                number = displayNumber.ToString("G15");
            }
            else
            {
                string notation = value.ToString(FormatE2);
                //To obtain the exponent number we then split our E notation string by the Separator "e+"
                string[] components = notation.ToLower().Split(Separator, StringSplitOptions.None);
                if (components.Length == 2)
                {
                    //Parse the split strings to the needed types
                    double realnumber = Convert.ToDouble(components[0]);
                    int realexponent = Convert.ToInt32(components[1]);

                    number = realnumber.ToString();
                    suffix = "E+" + realexponent;
                }
                else
                {
                    if (Double.IsInfinity(value))
                    {
                        return "Infinity!";
                    }
                    Debug.Log("Could not split components for string: " + notation);
                }
            }
            return number + Space + suffix;
        } //Return is in the form of a string

        public static string FormatNumber(this float value, bool shortSuffix = false) { return FormatNumber((double)value, shortSuffix); }

        public static string FormatNumber(this long value, bool shortSuffix = false) { return FormatNumber((double)value, shortSuffix); }

        public static string FormatTime(this long seconds) { return FormatTime((double)seconds); }

        public static string FormatTime(this double seconds)
        {
            double hours = Math.Floor(seconds / 3600);
            double minutes = Math.Floor((seconds % 3600) / 60);
            double secs = Math.Floor((seconds % 60));

            if (hours > 0)
            {
                return string.Format("{0}h {1}m", hours.ToString(), minutes.ToString("00"));
            }

            if (minutes > 0)
            {
                return string.Format("{0}m {1}s", minutes.ToString(), secs.ToString("00"));
            }

            return string.Format("{0}s", secs.ToString("00"));
        }

        public static string FormatTimeSingle(this double seconds)
        {
            double hours = Math.Floor(seconds / 3600);
            double minutes = Math.Floor((seconds % 3600) / 60);
            double secs = Math.Floor((seconds % 60));

            if (hours > 0)
            {
                return hours + "h";
            }

            if (minutes > 0)
            {
                return minutes + "m";
            }

            return secs.ToString("00");
        }
    }
}
