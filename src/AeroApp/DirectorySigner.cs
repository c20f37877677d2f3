/*
 * Wraps four entry points of the native aeroSign-dll.dll that read, sign, encrypt and decrypt the
 * files of a directory. Each public method turns its strings into null-terminated char arrays and
 * builds a ten-character output buffer: nine tabs and a closing null. It passes these to the
 * native call with the sub-directory flag set to 0. The native return codes are not read. Each
 * method returns false only when an argument is rejected and true otherwise. Encryption and
 * decryption share the hashWordLength field and the same fixed call word, so the two calls are
 * made with matching arguments.
 */
using aeroData;
using aeroData.DataModel;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace AeroApp
{
    class DirectorySigner
    {
        /// <summary>
        /// CharSet.Ansi marshals the char arrays and the StringBuilder as single-byte strings.
        /// dirFilesSize is the capacity announced for dirFiles, and the last argument is the
        /// sub-directory flag.
        /// </summary>
        [DllImport("aeroSign-dll.dll", EntryPoint = "ReadSignDirFiles", CharSet = CharSet.Ansi)]
        public static extern int ReadSignDirFilesDLL(Char[] sMakeFilesDir, StringBuilder dirFiles, Int32 dirFilesSize,
            Int32 bSearchSubDirectory);

        /// <summary>
        /// The public key path comes before the private key path here, so callers must pass them in
        /// this order.
        /// </summary>
        [DllImport("aeroSign-dll.dll", EntryPoint = "SignDirFiles", CharSet = CharSet.Ansi)]
        public static extern int SignDirFilesDLL(Char[] aMakeFilesDir, Char[] anXmlPublicKeyFilesPath, 
            Char[] anXmlPrivateKeyFilesPath, StringBuilder aSignatureData, Int32 aSignatureDataSize, 
            Int32 aSearchSubDirectory);

        /// <summary>
        /// hashwordLen and cryptLen travel alongside the call word. The wrapper methods below pass
        /// hashWordLength and 0 for them.
        /// </summary>
        [DllImport("aeroSign-dll.dll", EntryPoint = "EncryptDirFiles", CharSet = CharSet.Ansi)]
        public static extern int EncryptDirFilesDLL(Char[] makeFilesDir, Char[] callHashWord, Int32 hashwordLen,
            Int32 cryptLen, StringBuilder aSignatureData, Int32 aSignatureDataSize, Int32 aSearchSubDirectory);

        /// <summary>
        /// Takes the same parameters as EncryptDirFilesDLL, so a decrypt call can use exactly the
        /// arguments of the matching encrypt call.
        /// </summary>
        [DllImport("aeroSign-dll.dll", EntryPoint = "DecryptDirFiles", CharSet = CharSet.Ansi)]
        public static extern int DecryptDirFilesDLL(Char[] makeFilesDir, Char[] callHashWord, Int32 hashwordLen,
            Int32 cryptLen, StringBuilder aSignatureData, Int32 aSignatureDataSize, Int32 aSearchSubDirectory);

        bool isSign = false;
        public bool IsSign
        {
            get { return isSign; }
        }

        /// <summary>
        /// Passed as hashwordLen to both EncryptDirFilesDLL and DecryptDirFilesDLL, which keeps the
        /// two calls consistent.
        /// </summary>
        int hashWordLength = 2000000;

        public bool ReadSignDirFiles(string aSignDir)
        {
            // A char array carries no terminator of its own, so "\0" is appended to give the
            // native side a C-style end of string.
            char[] cSignDir = (aSignDir + "\0").ToCharArray();
            // The buffer is nine tabs plus '\0', ten characters in all, which matches the size
            // passed as the third argument.
            Int32 nSignDirSize = 10;
            StringBuilder strBuilder = new StringBuilder(nSignDirSize);
            for (Int32 i = 0; i < (nSignDirSize - 1); i++)
            {
                strBuilder.Append('\t');
            }
            strBuilder.Append('\0');
            // The native result is ignored, so this method returns true even if the native call
            // reports a failure.
            ReadSignDirFilesDLL(cSignDir, strBuilder, nSignDirSize, 0);
            return true;
        }

        public bool SignDirFiles(string aSignDir, string anXmlPrivateKeyFilesPath, string anXmlPublicKeyFilesPath)
        {
            // Only empty strings are rejected. A null argument goes on, and null + "\0" in C#
            // yields "\0", so it reaches the native side as an empty string.
            if ((aSignDir == "") || (anXmlPrivateKeyFilesPath == "") || (anXmlPublicKeyFilesPath == ""))
            {
                return false;
            }

            char[] cSignDir = (aSignDir + "\0").ToCharArray();
            char[] cPrivateKeyFilesPath = (anXmlPrivateKeyFilesPath + "\0").ToCharArray();
            char[] cPublicKeyFilesPath = (anXmlPublicKeyFilesPath + "\0").ToCharArray();

            Int32 nSignDirSize = 10;
            StringBuilder strSignDirBuilder = new StringBuilder(nSignDirSize);
            for (Int32 i = 0; i < (nSignDirSize - 1); i++)
            {
                strSignDirBuilder.Append('\t');
            }
            strSignDirBuilder.Append('\0');

            // The arguments are reordered to public, then private, to match the import, although
            // this method's own parameters list the private path first.
            SignDirFilesDLL(cSignDir, cPublicKeyFilesPath, cPrivateKeyFilesPath, strSignDirBuilder, nSignDirSize, 0);

            return true;
        }

        public bool EncryptDirFiles(string aEncryptedDir)
        {
            // Both empty and null paths are refused before any native call.
            if ((aEncryptedDir == "") || (aEncryptedDir == null))
            {
                return false;
            }

            char[] cEncryptedDir = (aEncryptedDir + "\0").ToCharArray();
            // A fixed call word. DecryptDirFiles uses the identical string, so files encrypted
            // here can be handed back with the same word.
            string strCallHashWord = @"6E63726F";
            char[] cCallHashWord = (strCallHashWord + "\0").ToCharArray();

            Int32 nSignDirSize = 10;
            StringBuilder strSignDirBuilder = new StringBuilder(nSignDirSize);
            for (Int32 i = 0; i < (nSignDirSize - 1); i++)
            {
                strSignDirBuilder.Append('\t');
            }
            strSignDirBuilder.Append('\0');

            // cryptLen is 0 and the sub-directory flag is 0. The native return code is discarded.
            EncryptDirFilesDLL(cEncryptedDir, cCallHashWord, hashWordLength, 0, strSignDirBuilder, nSignDirSize, 0);

            return true;
        }

        public bool DecryptDirFiles(string aDecryptDir)
        {
            if ((aDecryptDir == "") || (aDecryptDir == null))
            {
                return false;
            }

            char[] cDecryptDir = (aDecryptDir + "\0").ToCharArray();
            string strCallHashWord = @"6E63726F";
            char[] cCallHashWord = (strCallHashWord + "\0").ToCharArray();

            Int32 nSignDirSize = 10;
            StringBuilder strSignDirBuilder = new StringBuilder(nSignDirSize);
            for (Int32 i = 0; i < (nSignDirSize - 1); i++)
            {
                strSignDirBuilder.Append('\t');
            }
            strSignDirBuilder.Append('\0');

            // Mirrors the encrypt call argument for argument, so only the entry point differs.
            DecryptDirFilesDLL(cDecryptDir, cCallHashWord, hashWordLength, 0, strSignDirBuilder, nSignDirSize, 0);

            return true;
        }

    }
}
