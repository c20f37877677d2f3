using System;
using System.Linq;
using System.Text;
using aeroData.DataModel;
using System.Runtime.InteropServices;

namespace AeroApp {
    class StyleChecker {
        private aeroData.DataModel.ShopModel shopModel;
        private string localStyle = StringDecoder.Decode("");
        private bool isStyle = false;

        public StyleChecker(ShopModel m) {
            shopModel = m;
        }

        public string LocalStyle { get { return localStyle; } }
        public bool IsStyle { get { return isStyle; } }

        /// <summary>
        /// CharSet.Ansi marshals the char arrays and the StringBuilder as single-byte characters.
        /// </summary>
        [DllImport("aeroStyle-dll.dll", EntryPoint = "CheckStyle", CharSet = CharSet.Ansi)]
        [STAThread]
        public static extern int CheckStyleDLL(char[] licfullpath, char[] md5, StringBuilder xmlstyle, int xmlbufsize, int checktype);
        [DllImport("aeroStyle-dll.dll", EntryPoint = "CreateLocalStyle", CharSet = CharSet.Ansi)]
        [STAThread]
        public static extern int CreateLocalStyleDLL(char[] path, StringBuilder xmlstyle, int xmlsize);
        [DllImport("aeroStyle-dll.dll", EntryPoint = "Init", CharSet = CharSet.Ansi)]
        [STAThread]
        public static extern int InitDLL(char[] licfullpath);

        public bool CheckStyle(string testStr, string fingerPrint) {

            // A null or empty fingerprint skips the native call, and the method returns false.
            if (fingerPrint != StringDecoder.Decode("")  &&  fingerPrint != null  &&  fingerPrint != String.Empty) {

                int TestStrSize = 50;
                char[] testStrChars = new char[TestStrSize];
                // ToCharArray replaces the 50-element array, so the native side gets an array
                // exactly as long as the string.
                testStrChars = testStr.ToCharArray();

                char[] fingerPrintChars = new char[50];
                fingerPrintChars = fingerPrint.ToCharArray();
                int xmlbufsize = 10;
                StringBuilder xmlstyle = new StringBuilder(xmlbufsize);
                // Append(int) writes the digit text, so the buffer holds nine '9' characters and
                // then a NUL, 10 in total to match xmlbufsize.
                for (int i = 0; i < xmlbufsize - 1; i++) { xmlstyle.Append(0x09); }
                xmlstyle.Append('\0');
                int retval = CheckStyleDLL(testStrChars, fingerPrintChars, xmlstyle, xmlbufsize, 1);
                // Length is read again after the call so that the checks below index the returned
                // text.
                xmlbufsize = xmlstyle.Length;
                // Requiring more than three characters keeps index xmlbufsize - 4 from going below
                // zero.
                if (xmlbufsize > 3) {
                    char c1 = xmlstyle[xmlbufsize - 1];
                    char c4 = xmlstyle[xmlbufsize - 4];
                    char c3 = xmlstyle[xmlbufsize - 3];
                    char c2 = xmlstyle[xmlbufsize - 2];
                    // All of the last four characters must be code 13. For example, returned text
                    // of length 6 is tested at indices 2 through 5.
                    if (c1 == 13 && c4 == 13 && c3 == 13 && c2 == 13) {
                        isStyle = true;
                        return true;
                    }
                }
              
            }
            return false;
        }

        public void CreateLocalStyle(string testStr) {
            // A null or empty input leaves localStyle unchanged.
            if (testStr != StringDecoder.Decode("")  &&  testStr != null  &&  testStr != String.Empty) {

                int TestStrSize = 50;
                char[] testStrChars = new char[TestStrSize];
                testStrChars = testStr.ToCharArray();
                shopModel.WriteLogString(StringDecoder.Decode(""), StringDecoder.Decode(""));
                int xmlsize = 24;
                StringBuilder xmlstyle = new StringBuilder(xmlsize);
                shopModel.WriteLogString(StringDecoder.Decode(""), StringDecoder.Decode(""));
                // Twenty-three '0' characters and a NUL make 24, matching the size passed as
                // xmlsize.
                for (int i = 0; i < xmlsize - 1; i++) { xmlstyle.Append('0'); }
                xmlstyle.Append('\0');
                shopModel.WriteLogString(StringDecoder.Decode(""), StringDecoder.Decode(""));
                int retval = CreateLocalStyleDLL(testStrChars, xmlstyle, xmlsize);
                // The result is whatever the builder holds after the call, whatever the native
                // return value.
                localStyle = xmlstyle.ToString();
            }
        }

        public bool InitStyle()
        {
            if (shopModel != null)
            {
                string homePath = shopModel.HomeElement.ElementIconPath;
            }
            return true;
        }

    }
}
