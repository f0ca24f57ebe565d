/*
 * Converts text to enum values. It accepts either a whole integer or a comma-separated list of
 * member names, and ORs the matched members into one flags value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalnoNia.Backend.Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// Создание Enum из строки или числа
        /// </summary>
        /// <typeparam name="T">Enum</typeparam>
        /// <param name="input">Входящие данные</param>
        /// <param name="theEnum">Выходящий Enum</param>
        public static bool EnumTryParse<T>(string input, out T theEnum)
        {
            // A numeric string is boxed as int and unboxed to T, so this works only for int-backed
            // enums; any integer is accepted, defined or not.
            if (int.TryParse(input, out int result))
            {
                theEnum = (T)(object)result;
                return true;
            }

            // For example, " Read, Write " splits into the tokens "Read" and "Write".
            string[] tokens =
                input.Split(',')
                .Select(x => x.Trim())
                .ToArray();

            // A token that appears twice is added twice, which is harmless because OR is
            // idempotent.
            IList<T> flags = new List<T>();

            foreach (string value in Enum.GetNames(typeof(T)))
            {
                foreach (string token in tokens)
                {
                    // Names are compared ignoring case, so "read" matches a member named Read.
                    if (value.Equals(token, StringComparison.CurrentCultureIgnoreCase))
                    {
                        theEnum = (T)Enum.Parse(typeof(T), token, true);
                        flags.Add(theEnum);
                    }
                }
            }

            // With null input, Split throws before this point; an empty string or one with no
            // matching name returns default and false.
            if (flags.Count <= 0)
            {
                theEnum = default;
                return false;
            }

            // With Read = 1 and Write = 2, the flags [Read, Write] combine to 3.
            theEnum = CombineFlags(flags.ToArray());
            return true;
        }

        /// <summary>
        /// Создание Enum из свойство флагов
        /// </summary>
        /// <typeparam name="T">Enum</typeparam>
        /// <param name="flags">Входящие данные</param>
        /// <returns></returns>
        public static T CombineFlags<T>(params T[] flags)
            => (T)(object)flags
                .Select(flag => Convert.ToInt32(flag))
                .Aggregate((x, y) => x | y);
    }
}
