/*
 * Picks the largest font size, from a fixed set of sizes 8 to 50, at which a string still fits a
 * target width, or a target width and height. On first use, either getBestFont overload loads all
 * sizes through ResourceManager into a shared static dictionary. It then measures the string at
 * each size from 9 upward and stops at the first that overflows. The result is a size number,
 * which is also the dictionary key, not a font.
 */
using System.Collections.Generic;
using RenveBex.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace TalbeRix.Utils
{
    public class FontUtils
    {
        /// <summary>
        /// Set at the end of init; both overloads check it before measuring.
        /// </summary>
        private static bool hasInit = false;
        /// <summary>
        /// Font resources keyed by size, 8 through 50 inclusive, shared by all callers once loaded.
        /// </summary>
        private static Dictionary<int, Resource<SpriteFont>> fontDictionary = new Dictionary<int, Resource<SpriteFont>>();

        /// <summary>
        /// Returns one less than the first size whose width exceeds targetSizeX, which is the
        /// largest size that fits. With a target of 200, if size 23 measures 205 and size 22 fits,
        /// it returns 22.
        /// </summary>
        public static int getBestFont(float targetSizeX, string LongestString)
        {
            if (!hasInit)
            {
                init();
            }
            // Size 8 is never measured: if size 9 already overflows, the result is 8 whether or
            // not size 8 fits.
            for (int i = 9; i < 51; i++)
            {
                if (fontDictionary[i].Instance.MeasureString(LongestString).X > targetSizeX)
                {
                    return i - 1;
                }
            }

            // probably shouln't happen, but return 50 in case it does
            return 50;
        }

        /// <summary>
        /// Same search, but a size fails when either its width or its height exceeds the target, so
        /// the result is the largest size that fits both.
        /// </summary>
        public static int getBestFont(Vector2 targetSize, string LongestString)
        {
            if (!hasInit)
            {
                init();
            }
            for (int i = 9; i < 51; i++)
            {
                if (fontDictionary[i].Instance.MeasureString(LongestString).X > targetSize.X)
                {
                    return i - 1;
                }
                // The height check runs only when the width fits at this size, and it measures the
                // string a second time.
                if (fontDictionary[i].Instance.MeasureString(LongestString).Y > targetSize.Y)
                {
                    return i - 1;
                }
            }

            // probably shouln't happen, but return 50 in case it does
            return 50;
        }


        /// <summary>
        /// Loads every size from 8 to 50 in one pass; the loops in getBestFont need keys 9 to 50 to
        /// be present.
        /// </summary>
        private static void init()
        {
            fontDictionary.Add(8 , ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic8"));
            fontDictionary.Add(9, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic9"));
            fontDictionary.Add(10, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic10"));
            fontDictionary.Add(11, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic11"));
            fontDictionary.Add(12, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic12"));
            fontDictionary.Add(13, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic13"));
            fontDictionary.Add(14, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic14"));
            fontDictionary.Add(15, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic15"));
            fontDictionary.Add(16, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic16"));
            fontDictionary.Add(17, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic17"));
            fontDictionary.Add(18, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic18"));
            fontDictionary.Add(19, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic19"));
            fontDictionary.Add(20, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic20"));
            fontDictionary.Add(21, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic21"));
            fontDictionary.Add(22, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic22"));
            fontDictionary.Add(23, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic23"));
            fontDictionary.Add(24, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic24"));
            fontDictionary.Add(25, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic25"));
            fontDictionary.Add(26, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic26"));
            fontDictionary.Add(27, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic27"));
            fontDictionary.Add(28, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic28"));
            fontDictionary.Add(29, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic29"));
            fontDictionary.Add(30, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic30"));
            fontDictionary.Add(31, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic31"));
            fontDictionary.Add(32, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic32"));
            fontDictionary.Add(33, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic33"));
            fontDictionary.Add(34, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic34"));
            fontDictionary.Add(35, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic35"));
            fontDictionary.Add(36, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic36"));
            fontDictionary.Add(37, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic37"));
            fontDictionary.Add(38, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic38"));
            fontDictionary.Add(39, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic39"));
            fontDictionary.Add(40, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic40"));
            fontDictionary.Add(41, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic41"));
            fontDictionary.Add(42, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic42"));
            fontDictionary.Add(43, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic43"));
            fontDictionary.Add(44, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic44"));
            fontDictionary.Add(45, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic45"));
            fontDictionary.Add(46, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic46"));
            fontDictionary.Add(47, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic47"));
            fontDictionary.Add(48, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic48"));
            fontDictionary.Add(49, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic49"));
            fontDictionary.Add(50, ResourceManager.Instance.LoadFont("ytesContent\\font\\BankGothic50"));

            // Set last, so a true flag means every size is already in the dictionary.
            hasInit = true;
        }
    }
}
