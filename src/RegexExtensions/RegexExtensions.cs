using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace RegexExtensions
{
    public static class RegexGeneral
    {
        /// <summary>
        /// The same characters that the two regexes below look for.
        /// </summary>
        public static readonly char[] MetaChar = new[] { '.','[',']','{','}','(',')','\\','^','$','|','?','*','+' };
        
        public static bool isMetaCharacters(this String input)
        {
            Regex validateMetaChar = new Regex(@"[\.\[\]\{\}\(\)\\\^\$\|\?\*\+]+");
            
            return validateMetaChar.IsMatch(input);
        }
        
        public static String EscapeMetaCharFormat(this String input)
        {
            Regex validateMetaChar = new Regex(@"[\.\[\]\{\}\(\)\\\^\$\|\?\*\+]", RegexOptions.IgnorePatternWhitespace);
            
            // Input with no matched character is returned unchanged.
            if (!validateMetaChar.IsMatch(input)) return input;
            
            return validateMetaChar.Replace(input, new MatchEvaluator(match =>
                                                                      {
                return @"\" + match.Value;
            }));
        }

        public static bool CheckForUnicodeCharacters(this String input)
        {
            // True for any character outside U+0000–U+00FF. ASCII and accented Latin-1 letters
            // give false.
            Regex unicodeRegex = new Regex(@"[^\u0000-\u00ff]");
            return unicodeRegex.IsMatch(input);
        }

        public static bool IsValidRegexPattern(this String pattern)
        {
            // Null or empty counts as invalid rather than throwing.
            if (string.IsNullOrEmpty(pattern)) return false;

            try
            {
                // The Regex constructor throws ArgumentException on a bad pattern, and the catch
                // turns that into false.
                new Regex(pattern);
            }
            catch (Exception exception)
            {
                Debug.LogError("The file does not contain a valid exception.");
                return false;
            }

            return true;
        }
    }
    
    public static class RegexConvert
    {
        /// <summary> 
        /// To convert the input string to  the default custom format 
        /// </summary>
        /// <param name="input">Source string</param>
        /// <returns></returns>
        public static string ToCustom(this string input, string pattern = @"[^A-Z0-9]")
        {
            Regex regex = new Regex(pattern);
        
            return regex.Replace(input, string.Empty);
        }
        
        public static String ToAlphaNumericOnly(this String input)
        {
            Regex regex = new Regex(@"[^a-zA-Z0-9]");
            
            return regex.Replace(input, string.Empty);
        }

        public static String ToAlphaOnly(this String input)
        {
            Regex regex = new Regex(@"[^a-zA-Z]");

            return regex.Replace(input, string.Empty);
        }

        public static String ToNumericOnly(this String input)
        {
            Regex regex = new Regex(@"[^0-9]");

            return regex.Replace(input, string.Empty);
        }
        
        public static String ToNonWhiteSpaceOnly(this String input)
        {
            // \s also covers newlines and carriage returns.
            Regex regex = new Regex(@"[\s]");
            
            return regex.Replace(input, string.Empty);
        }
        
        public static String ToNonWhiteSpaceExceptNewLine(this String input)
        {
            // Removes spaces, tabs and the full-width space, but keeps newlines.
            Regex regex = new Regex(@"[ \t　]");
            
            return regex.Replace(input, string.Empty);
        }

    }
}
