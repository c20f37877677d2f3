/*
 * Sends eight caller-supplied values as a URL-encoded body in an authenticated HTTP request, then
 * parses the response into a key and a message. Init must run before Test1234 or Test5678, because
 * createData reads the fields it sets. Test1234 sends the request, and when the web failure has
 * one particular status it retries once through Test5678 after releasing its own resources.
 * GetResponseStr reads two marker-delimited sections of the reply. The first becomes TestKey, and
 * the second is a code that GetLongErrorMessageString turns into localized text for TestRet.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace aeroWeb
{
	public class CallWebReg
	{
		private string item1 = @"";

		private string item2 = @"";

		private string item3 = @"";

		private string item4 = @"";

		private string item5 = @"";

		private string item6 = @"";

		private string item7 = @"";

		private string item8 = @"";

		/// <summary>
		/// GetResponseStr resets this, but the catch blocks only append, so failures without a
		/// parsed reply add to whatever text is already here.
		/// </summary>
		private string resultMessage = @"";

		/// <summary>
		/// Holds the trimmed lines of the first response section joined without separators.
		/// </summary>
		private string resultKey = @"";

		public string TestKey{
			get{
				return resultKey;
			}
		}

		public string TestRet{
			get{
				return resultMessage;
			}
		}

		/// <summary>
		/// Stores the values unchanged; nothing is checked or encoded until createData runs.
		/// </summary>
		public void Init(
			String item1,
			String item2,
			String item3,
			String item4,
			String item5,
			String item6,
			String item7,
			String item8){

			this.item1 = item1;
			this.item2 = item2;
			this.item3 = item3;
			this.item4 = item4;
			this.item5 = item5;
			this.item6 = item6;
			this.item7 = item7;
			this.item8 = item8;
		}
			
		/// <summary>
		/// For each value, appends a decoded prefix and the value's UrlEncodeUnicode form, which
		/// writes non-ASCII characters as %uXXXX escapes.
		/// </summary>
		private String createData(){
			String str = StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item1);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item2);
			// item4 is written before item3, so the body order differs from the Init parameter
			// order.
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item4);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item3);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item5);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item6);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item7);
			str += StringDecoder.DecodeString("") + HttpUtility.UrlEncodeUnicode(item8);
			return str;
		}

		/// <summary>
		/// Skips lines until one equals an opening marker, then joins trimmed lines until a closing
		/// marker; the second loop continues from where the first stopped.
		/// </summary>
		private void GetResponseStr(StreamReader reader){
			resultKey = StringDecoder.DecodeString("");
			resultMessage = StringDecoder.DecodeString("");
			String buf = StringDecoder.DecodeString("");
			String line;
			bool flag = false;
			// flag ends the scan once a section is closed; if the stream ends first, the partly
			// collected text is kept.
			while(reader.Peek() >= 0 && flag == false){
				line = reader.ReadLine();
				line = line.Trim();
				if(line == StringDecoder.DecodeString("")){
					while(reader.Peek() >= 0){
						line = reader.ReadLine();
						line = line.Trim();
						if(line == StringDecoder.DecodeString("")){
							flag = true;
							break;
						}
						// Lines join with no separator, so "AB" followed by "CD" yields "ABCD".
						resultKey += line;
					}
				}
			}
			resultKey = resultKey.Trim();
			flag = false;
			while(reader.Peek() >= 0 && flag == false){
				line = reader.ReadLine();
				line = line.Trim();
				if(line == StringDecoder.DecodeString("")){
					while(reader.Peek() >= 0){
						line = reader.ReadLine();
						line = line.Trim();
						if(line == StringDecoder.DecodeString("")){
							flag = true;
							break;
						}
						buf += line;
					}
				}
			}
			buf = buf.Trim();
			// Appends rather than assigns, though resultMessage was reset at the top of this
			// method.
			resultMessage = resultMessage + GetLongErrorMessageString(buf);
		}

		public void Test1234(){
			HttpWebRequest req = null;
			Stream reqst = null;
			WebResponse res = null;
			StreamReader ressr = null;
			bool notSendFlag = false;
			try{
				ASCIIEncoding ascii = new ASCIIEncoding();
				if(item6 == StringDecoder.DecodeString("") || item7 == StringDecoder.DecodeString("")){
					req = (HttpWebRequest)WebRequest.Create(ascii.GetString(new byte[]{}));
					req.Credentials = new NetworkCredential(@"REG_USER_NAME", @"REG_PASSWORD");
				}
				else{
					req = (HttpWebRequest)WebRequest.Create(ascii.GetString(new byte[]{}));
					req.Credentials = new NetworkCredential(@"REG_USER_NAME", @"REG_PASSWORD");
				}

				req.Method = StringDecoder.DecodeString("");
				String sendStr = createData();
				// ASCIIEncoding writes one byte per char and turns non-ASCII into '?', so
				// sendByte.Length always equals sendStr.Length.
				Byte[] sendByte = ascii.GetBytes(sendStr);
				req.ContentType = StringDecoder.DecodeString("");
				// Sends the body at once instead of waiting for a 100-Continue reply.
				req.ServicePoint.Expect100Continue = false;
				// ContentLength has to be set before GetRequestStream is called.
				req.ContentLength = sendByte.Length;
				reqst = req.GetRequestStream();
				reqst.Write(sendByte,0,sendByte.Length);

				res = req.GetResponse();
				ressr = new StreamReader(res.GetResponseStream());
			
				GetResponseStr(ressr);
			}
			catch(WebException webex){
				// Compares the status by its enum name; only a match sets notSendFlag, and every
				// other web failure appends a message without retrying.
				if(webex.Status.ToString() == StringDecoder.DecodeString("")){
					notSendFlag = true;
				}
				else{
					String buf = StringDecoder.DecodeString("");
					resultMessage = resultMessage + StringDecoder.DecodeString("")+ buf + StringDecoder.DecodeString("");
				}
			}
			finally{
				if(reqst != null){
					reqst.Close();
					reqst = null;
				}
				if(ressr != null){
					ressr.Close();
					ressr = null;
				}
				// req is cleared only when a response was obtained.
				if(res != null){
					req = null;
					res.Close();
					res = null;
				}
			}
			// By this point finally has closed this attempt's stream, reader and response, so
			// Test5678 starts with nothing left open.
			if(notSendFlag){
				Test5678();
			}				
		}

		/// <summary>
		/// Repeats the exchange against a single address with no retry; every WebException appends
		/// to resultMessage, and other exception types reach the caller after finally runs.
		/// </summary>
		public void Test5678(){
			HttpWebRequest req = null;
			Stream reqst = null;
			WebResponse res = null;
			StreamReader ressr = null;
			try{		
				ASCIIEncoding ascii = new ASCIIEncoding();
				req = (HttpWebRequest)WebRequest.Create(ascii.GetString(new byte[]{}));
				req.Credentials = new NetworkCredential(@"REG_USER_NAME", @"REG_PASSWORD");

				req.Method = StringDecoder.DecodeString("");
				String sendStr = createData();
				Byte[] sendByte = ascii.GetBytes(sendStr);
				req.ContentType = StringDecoder.DecodeString("");
				req.ServicePoint.Expect100Continue = false;
				req.ContentLength = sendByte.Length;
				reqst = req.GetRequestStream();
				reqst.Write(sendByte,0,sendByte.Length);

				res = req.GetResponse();
				ressr = new StreamReader(res.GetResponseStream());

				GetResponseStr(ressr);
			}
			catch(WebException){
				String buf = StringDecoder.DecodeString("");
				resultMessage = resultMessage + StringDecoder.DecodeString("")+ buf + StringDecoder.DecodeString("");
			}
			finally{
				if(reqst != null){
					reqst.Close();
					reqst = null;
				}
				if(ressr != null){
					ressr.Close();
					ressr = null;
				}
				if(res != null){
					req = null;
					res.Close();
					res = null;
				}
			}
		}

		public String GetLongErrorMessageString(String code){
			String retStr ;
			String retError = StringDecoder.DecodeString("");
			char f1 = '0';
			char[] codes = code.ToCharArray();
			int l = codes.Length;
			// Only a one-character code selects a case: "" or "12" leave f1 at '0' and take the
			// '0' branch, while "Z" takes the default branch.
			if(l == 1){
				f1 = codes[0];
			}
		
			switch(f1){
				case ('0'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('1'):
					// Unlike the other cases, this one replaces retError outright and skips the
					// message lookup.
					retError = StringDecoder.DecodeString("");
					break;
				case ('2'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('3'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('4'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('5'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('6'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('7'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('8'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('9'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('A'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('B'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				case ('C'):
					retStr = GetMessage(StringDecoder.DecodeString(""));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
				default:
					String vbCode = @"";
					retStr = GetMessage(StringDecoder.DecodeString(vbCode));
					retError = retError + retStr + StringDecoder.DecodeString("");
					break;
			}
			return retError;
		}

		/// <summary>
		/// Looks up p in a decoded section of the shared MultiLanguageProvider instance and returns
		/// the result for the caller to concatenate.
		/// </summary>
		private string GetMessage(string p) {
			return aeroLang.MultiLanguageProvider.Instance.GetValue(StringDecoder.DecodeString(""), p);
		}


	}
}
