// Stand-in for the IC card reader device behind CardHelper, not served here: a plain stand-in (device).
// The card lying on the reader is given by the text file card.txt beside the program: its first line is the card
// number; a second line "encrypted" marks the card as already encrypted. No file, or an empty first line, means no card.
using System;
using System.IO;

namespace IxroVo.CoreLibrary.PublicLib
{
    public static class CardHelper
    {
        /// <summary>
        /// The file that stands for the card on the reader.
        /// </summary>
        private static readonly string CardFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "card.txt");

        private const string EncryptedMark = "encrypted";
        private static bool isLoaded;

        /// <summary>
        /// Opens the reader; the stand-in reader is always present.
        /// </summary>
        public static bool LoadDevice()
        {
            isLoaded = true;
            return true;
        }

        public static void UnloadDevice()
        {
            isLoaded = false;
        }

        /// <summary>
        /// The reader's firmware version, or an empty string when the reader is not open.
        /// </summary>
        public static string GetVerion()
        {
            return isLoaded ? "CardReader stand-in 1.0" : string.Empty;
        }

        /// <summary>
        /// Reads the card on the reader: its number (empty when there is no card), whether it is already encrypted,
        /// and whether it is an identity card (never: this reader reads IC cards only).
        /// </summary>
        public static string FindCardNo(ref bool isEncrypted, out bool isIDCard)
        {
            isIDCard = false;
            string[] lines = ReadCard();
            if (lines.Length == 0 || string.IsNullOrWhiteSpace(lines[0]))
            {
                return string.Empty;
            }
            isEncrypted = lines.Length > 1 && lines[1].Trim() == EncryptedMark;
            return lines[0].Trim();
        }

        /// <summary>
        /// Encrypts the card on the reader (marks card.txt's card as encrypted); nothing happens when there is no card.
        /// </summary>
        public static void EncryptCard()
        {
            string[] lines = ReadCard();
            if (lines.Length > 0 && !string.IsNullOrWhiteSpace(lines[0]))
            {
                File.WriteAllLines(CardFilePath, new[] { lines[0].Trim(), EncryptedMark });
            }
        }

        private static string[] ReadCard()
        {
            return File.Exists(CardFilePath) ? File.ReadAllLines(CardFilePath) : new string[0];
        }
    }
}
