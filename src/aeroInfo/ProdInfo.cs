/*
 * Downloads tab-separated product information files through FTPTransfer, merges their lines and
 * finds the columns it needs from header names in the first line. For each product in each
 * category of the shop model it then writes a language-texts file and fetches an image into a
 * folder tree under "Product Information" in the current directory. InitProdInfos later reads
 * those local files back without any network access. Init must run first so the model and the base
 * folder are set, and UpdateProdInfos runs the download, then the header parsing, then the
 * per-product work, reporting progress through RequestMessage.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using aeroLang;
using aeroManager;
using aeroData.DataModel;

namespace aeroInfo
{

	public class ProdInfo
	{
		//System & Objects : 
		public DRequestMessage RequestMessage;
		/// <summary>
		/// No-op handler subscribed by the constructor, so RequestMessage can be invoked before
		/// anyone else subscribes.
		/// </summary>
		public void DummyRequestMessage(string message, int progressvalue, int autostep, int nextprogressvalue){}


		//Constants : ------------------------------------------------------------------
		private string  s_ProdInfoDir = "Product Information";
		/// <summary>
		/// Header names looked up in the first line to find column indexes; InitProdInfoStructs
		/// decides which index each one fills.
		/// </summary>
		private string  s_ArticleNumberInfo = "ELEMENT-ARTICLE-NUMBER";
		private string  s_DownloadNameInfo = "DOWNLOAD-NAME";
		private string  s_ElementNameInfo = "ELEMENT-NAME";
		private string  s_ImageLink2Info = "IMAGE-LINK-2";
		private string  s_LocalLangTextsName = "Language&Texts.dat";

		private ShopModel        m_ShopModelref;
		private string           m_LocalMainProdInfoDir;
		private string []        ProdInfoStrings;

		/// <summary>
		/// Column indexes into each tab-split line; -1 means the header did not contain that
		/// column.
		/// </summary>
		private int             PIndex_ArticleNumber = -1;
		private int             PIndex_DownloadName = -1;
		private int             PIndex_ElementName = -1;
		private int             PIndex_LanguageTextLink = -1;
		private string          s_ImageInfoName = "Image";


		public ProdInfo()
		{
			this.RequestMessage += new DRequestMessage( this.DummyRequestMessage );
		}


		/// <summary>
		/// Returns whether the base folder exists or could be created, and it must be called before
		/// any update or init method, since those build paths from the stored folder.
		/// </summary>
		public bool Init( ShopModel shopmodelref )
		{
			m_ShopModelref = shopmodelref;
			if ( InitLocalDir() ) return true;
			return false;
		}


		private bool InitLocalDir()
		{
			string  appdir = System.IO.Directory.GetCurrentDirectory();
			string  localdir = appdir + "\\" + s_ProdInfoDir;
			bool    b = System.IO.Directory.Exists( localdir );
			if ( !b ) { DirectoryInfo info = System.IO.Directory.CreateDirectory( localdir ); if ( info == null ) return false; }
			m_LocalMainProdInfoDir = localdir;
			return true;
		}


		/// <summary>
		/// Returns the category folder path, creating it when missing, or "" when creation returned
		/// null; callers skip every category for which "" is returned.
		/// </summary>
		private string InitLocalCategDir( ShopCategory shopcateg )
		{
			string  localdir = "";
			if (shopcateg != null)
			{
				localdir = m_LocalMainProdInfoDir + "\\" + shopcateg.ElementName;
			}
			bool    b = System.IO.Directory.Exists( localdir );
			if ( !b )
			{
				DirectoryInfo info = System.IO.Directory.CreateDirectory( localdir );
				if ( info == null ) { localdir = ""; string message = ""; MessageBox.Show( message ); }
			}
			return localdir;
		}


		/// <summary>
		/// Same scheme one level down: the product folder is the category folder plus the product's
		/// ElementName.
		/// </summary>
		private string InitLocalProdInfoDirs( ShopProduct shopproduct, string localcategorydir )
		{
			string  localproddir = "";
			if (shopproduct != null)
			{
				localproddir = localcategorydir + "\\" + shopproduct.ElementName;
			}
			DirectoryInfo localinfo = null;
			bool          b = System.IO.Directory.Exists( localproddir );
			if ( !b )
			{
				localinfo = System.IO.Directory.CreateDirectory( localproddir );
				if ( localinfo == null ) { localproddir = ""; string message = ""; MessageBox.Show( message ); }
			}
			return localproddir;
		}


		/// <summary>
		/// Progress runs from 1 to 60 while downloading, 60 to 70 while parsing the header, and 98
		/// to 100 at the end; without a connection only a message box is shown.
		/// </summary>
		public void UpdateProdInfos()
		{
			if (m_ShopModelref != null)
			{
				if ( m_ShopModelref.HomeElement.InternetConnection == true )
				{
					RequestMessage( "", 1, 1, 60 );
					UpdateInfoStrings();
					RequestMessage( "Updating", 60, 1, 70 );
					bool b = InitProdInfoStructs();
					if (b == true)
					{
						ObservableCollection<ShopElement>    subelements = m_ShopModelref.Elements;
						// The foreach casts each element, so Elements must hold only ShopCategory
						// items and SubElements only ShopProduct items, or an InvalidCastException
						// is thrown.
						foreach (ShopCategory categ in subelements)
						{
							string localcategdir = InitLocalCategDir( categ );
							if ( localcategdir != "" )
							{
								ObservableCollection<ShopElement>    subelements_cat = categ.SubElements;
								foreach (ShopProduct prod in subelements_cat)
								{
									string localproddir = InitLocalProdInfoDirs( prod, localcategdir );
									if ( localproddir != "" )
									{
										UpdateProdInfo( prod, localproddir );
									}
								}
							}
						}
					}
					RequestMessage( "", 98, 1, 100 );
				}
				else
				{
					RequestMessage( "", 1, 1, 60 );
					string  message = MultiLanguageProvider.Instance.GetValue( "NoInternet", "No Internet Connection available!" );
				    MessageBox.Show( message, "Update Info" );
				}
			}
		}


		/// <summary>
		/// Splits the header line on tabs and records the position of each known name; e.g.
		/// "ELEMENT-ARTICLE-NUMBER\tDOWNLOAD-NAME\tELEMENT-NAME" gives 0, 1 and 2. Returns false
		/// when there is no article number column, which stops all product updates.
		/// </summary>
		private bool InitProdInfoStructs()
		{
			PIndex_ArticleNumber = -1;
			PIndex_DownloadName = -1;
			PIndex_ElementName = -1;

			if ( (ProdInfoStrings != null) && (ProdInfoStrings.Length > 0) )
			{
				string [] ProdInfoStringArray = ProdInfoStrings[ 0 ].Split('\t');

				for (int subindex = 0; subindex < ProdInfoStringArray.Length; subindex++)
				{
					if      ( ProdInfoStringArray[ subindex ] == s_ArticleNumberInfo )  PIndex_ArticleNumber = subindex;
					else if ( ProdInfoStringArray[ subindex ] == s_DownloadNameInfo  )  PIndex_DownloadName  = subindex;
					else if ( ProdInfoStringArray[ subindex ] == s_ElementNameInfo   )  PIndex_ElementName   = subindex;
					else if ( ProdInfoStringArray[ subindex ] == s_ImageLink2Info    )  PIndex_LanguageTextLink = subindex;
				}
			}

			if ( PIndex_ArticleNumber == -1 )
			{ 
				return false; 
			}
			return true;
		}


		/// <summary>
		/// Overwrites the product's Language&amp;Texts.dat; a write failure is shown in a message
		/// box, but the product still gets the texts in memory.
		/// </summary>
		private void WriteUpdatedTextFile(  ShopProduct shopproduct, string sourcestring, string localprodinfodir )
		{
			StreamWriter myStreamWriter = null;
			try
			{
				string  filename = localprodinfodir + '\\' + s_LocalLangTextsName;
				myStreamWriter = new StreamWriter( filename );
				myStreamWriter.Write( sourcestring );
				myStreamWriter.Close();
			}
			catch (Exception exc)
			{
				if (myStreamWriter != null) myStreamWriter.Close();
				System.Windows.Forms.MessageBox.Show( exc.Message, "" );
			}
			shopproduct.InitElementLanguageTexts( sourcestring );
		}


		/// <summary>
		/// The target path passed to DownloadWebFile is the product folder plus "\Image", and
		/// whatever the call returns becomes the product's image path.
		/// </summary>
		private void WriteImageFile( ShopProduct shopproduct, string lineString, string downloadlink )
		{
			lineString = lineString + '\\' + s_ImageInfoName;
			string data = FTPTransfer.DownloadWebFile( lineString, downloadlink );
			shopproduct.ElementImagePath = data;
		}


		/// <summary>
		/// Returns the name unchanged unless a branch matches, in which case StringDecoder.Decode
		/// supplies the code; the first matching branch wins and null is returned as null.
		/// </summary>
		private string FindLanguageCode( string languagename )
		{
			string languagecode = languagename;

			if ( languagename != null )
			{
				if      ( languagename == "" ) languagecode = StringDecoder.Decode( "fŤ" );
				else if ( languagename == "" ) languagecode = StringDecoder.Decode( "gů" );
				else if ( languagename == "" ) languagecode = StringDecoder.Decode( "gů" );
				else if ( languagename == "" ) languagecode = StringDecoder.Decode( "dų" );
				else if ( languagename == "" ) languagecode = StringDecoder.Decode( "gŲ" );
			}
			return languagecode;
		}


		private bool UpdateProdInfo( ShopProduct shopproduct, string localprodinfodir )
		{
			if (shopproduct == null) return false;

			string  String_ArticleNumber = "";
			string  String_LangText = "";
			string  String_DownloadLink = "";
			string  String_Language = "";
			string  LocalLineString = "";

			// No downloaded data means nothing is written, yet the call still reports success.
			if (ProdInfoStrings == null) return true;

			for( int linenr = ProdInfoStrings.Length - 1; linenr > 0; linenr--)
			{
				string [] ProdInfoStringArray = ProdInfoStrings[ linenr ].Split('\t');
				// Reset for each row so that a row lacking the language column does not inherit
				// the previous row's language.
				String_Language = "";

				if (PIndex_ArticleNumber == -1) continue;
				if (PIndex_ArticleNumber >= ProdInfoStringArray.Length) continue;
				String_ArticleNumber = ProdInfoStringArray[ PIndex_ArticleNumber ];
				if (String_ArticleNumber != shopproduct.ElementName) continue; // CHECK ARTICLE NUMBERS

				if ( (PIndex_LanguageTextLink != -1) && (PIndex_LanguageTextLink < ProdInfoStringArray.Length) )
				{
					String_Language = ProdInfoStringArray[ PIndex_LanguageTextLink ];
					String_Language = FindLanguageCode( String_Language );
				}

				if ( (PIndex_DownloadName != -1) && (PIndex_DownloadName < ProdInfoStringArray.Length) )
				{
					String_LangText = ProdInfoStringArray[ PIndex_DownloadName ];
					LocalLineString = LocalLineString + String_Language + '\t' + String_LangText + '\n';
				}

				if (String_DownloadLink == "")
				{
					if ( (PIndex_ElementName != -1) && (PIndex_ElementName < ProdInfoStringArray.Length) )
					{
						String_DownloadLink = ProdInfoStringArray[ PIndex_ElementName ];
					}
				}
			}

			// With no matching row, the existing local file is kept and the product's texts are
			// not reinitialised.
			if (LocalLineString != "")
			{
				WriteUpdatedTextFile( shopproduct, LocalLineString, localprodinfodir );
			}

			if (String_DownloadLink != "")
			{
				WriteImageFile( shopproduct, localprodinfodir, String_DownloadLink );
			}
			return true;
		}


		/// <summary>
		/// DownloadDir is read before Clear is called, so the files are loaded while the transfer
		/// object still holds its download folder.
		/// </summary>
		public void UpdateInfoStrings()
		{
			FTPTransfer  fTPTransfer = new FTPTransfer();
			fTPTransfer.InitForProdInfo();
			fTPTransfer.DownloadAllFTPFiles( s_ProdInfoDir );
			ProdInfoStrings = ReadAllSourceStringsFromDir( fTPTransfer.DownloadDir );
			fTPTransfer.Clear();
		}


		/// <summary>
		/// Joins every line of every file with "\n", in the order GetFiles returns them, then drops
		/// the final newline and splits. Only the first file's first line serves as the header, and
		/// the header lines of any later files become ordinary rows. E.g. a single file "H\nA"
		/// builds "H\nA\n", the last '\n' is at index 3, and the result is ["H","A"]. Any exception
		/// yields null.
		/// </summary>
		private string [] ReadAllSourceStringsFromDir( string localpathstring )
		{
			string []      sourcestrings = null;
			StringBuilder  sb = new StringBuilder();
			StreamReader   sr = null;
			string         lineString = "";
			try
			{
				DirectoryInfo info = new DirectoryInfo( localpathstring );
				FileInfo [] infos = info.GetFiles();

				foreach( FileInfo file in infos)
				{
					string  filename = localpathstring + '\\' + file.Name;
					sr = new StreamReader( filename, System.Text.Encoding.Default );
					lineString = sr.ReadLine();
					while( lineString != null)
					{
						sb.Append( lineString );
						sb.Append( "\n" );
						lineString = sr.ReadLine();
					}
					sr.Close();
				}

				// A result of 0 or -1, meaning no text or only one empty line, leaves the return
				// value null.
				int index = sb.ToString().LastIndexOf( '\n' );
				if (index > 0) 
				{
					sb.Remove( index, 1 );
					sourcestrings = sb.ToString().Split( '\n' );
				}
			}
			catch (Exception exc)
			{
				sourcestrings = null;
				System.Windows.Forms.MessageBox.Show( exc.Message, "" );
			}
			return sourcestrings;
		}


		/// <summary>
		/// Reads the product's Language&amp;Texts.dat, falling back to the copy in the current
		/// directory. It returns "" when neither file exists or when reading fails, and read errors
		/// go only to the console.
		/// </summary>
		private string LocalReadTextLanguageString( string localdir )
		{
			string  sourcestring = "";
			StreamReader myStreamReader = null;
			FileInfo  Local_PI_LanguagesTextInfo;
			string    filename = localdir + '\\' + s_LocalLangTextsName;
			Local_PI_LanguagesTextInfo = new FileInfo( filename );
			if ( Local_PI_LanguagesTextInfo.Exists == false )
			{
				filename = System.IO.Directory.GetCurrentDirectory() + "\\" + s_LocalLangTextsName;
				Local_PI_LanguagesTextInfo = new FileInfo( filename );
				if ( Local_PI_LanguagesTextInfo.Exists == false ) return sourcestring;
			}
			try
			{
				myStreamReader = new StreamReader( filename );
				sourcestring   = myStreamReader.ReadToEnd();
			}
			catch (Exception exc)
			{
				System.Console.Write( exc.Message, "" );
			}
			finally
			{
				if (myStreamReader != null) myStreamReader.Close();
			}
			return sourcestring;
		}


		/// <summary>
		/// Picks the first file whose name before the first dot is "Image", so "Image.jpg" and
		/// "Image.tar.gz" match but "Image2.png" does not. It falls back to the current directory
		/// path, and an exception yields "".
		/// </summary>
		private string FindLocalImageName( string localdir )
		{
			string String_Image = "";
			bool   foundimage  =  false;
			try
			{
				DirectoryInfo info = new DirectoryInfo( localdir );
				FileInfo [] infos = info.GetFiles();
				foreach( FileInfo file in infos)
				{
					if ( (file.Name == null) || (file.Name == "") ) continue;
					string [] splitfilename = file.Name.Split( '.' );
					if ( splitfilename.Length <= 0 ) continue;
					string basename = splitfilename[ 0 ];
					if ( basename != s_ImageInfoName ) continue;
					String_Image = localdir + '\\' + file.Name;
					foundimage = true;
					break;
				}
				if (foundimage == false) String_Image = System.IO.Directory.GetCurrentDirectory() + "";
			}
			catch (Exception exc)
			{
				System.Console.Write( exc.Message, "" );
			}
			return String_Image;
		}


		/// <summary>
		/// Loads texts and the image path from local files only, with no download.
		/// </summary>
		public void InitProdInfo( ShopProduct shopproduct, string localprodinfodir )
		{
			string  String_LangTexts = LocalReadTextLanguageString( localprodinfodir );
			shopproduct.InitElementLanguageTexts( String_LangTexts );
			shopproduct.ElementImagePath = FindLocalImageName( localprodinfodir );
		}


		/// <summary>
		/// Walks the same category and product tree as UpdateProdInfos, creating any missing
		/// folders, and fills each product from disk.
		/// </summary>
		public void InitProdInfos()
		{
			if (m_ShopModelref != null)
			{
				ObservableCollection<ShopElement>    subelements = m_ShopModelref.Elements;
				foreach (ShopCategory categ in subelements)
				{
					string localcategdir = InitLocalCategDir( categ );
					if ( localcategdir != "" )
					{
						ObservableCollection<ShopElement>    subelements_cat = categ.SubElements;
						foreach (ShopProduct prod in subelements_cat)
						{
							string localprodinfodir = InitLocalProdInfoDirs( prod, localcategdir );
							if ( localprodinfodir != "" )
							{
								InitProdInfo( prod, localprodinfodir );
							}
						}
					}
				}
			}
		}
	}
}
