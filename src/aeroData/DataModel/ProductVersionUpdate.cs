/*
 * Parses a product version text made of an article number, a dash, and then either two
 * comma-separated parts tagged with FS09 or FSX markers or a single untagged version. Each version
 * it extracts is cut off at the first '(' by CutVersion, and a field stays empty when its part is
 * absent or the text has no dash.
 */
using System;

namespace aeroData.DataModel
{
	public class ProductVersionUpdate
	{
		public string ArticleNumber
		{
			get { return Art; }
		}
		public string FS9Version
		{
			get { return FS9; }
		}
		public string FSXVersion
		{
			get { return FSX; }
		}
		public string UndefVersion
		{
			get { return Undef; }
		}

		private string Art = "";
		private string FS9 = "";
		private string FSX = "";
		private string Undef = "";

		public ProductVersionUpdate( string source )
		{
			string[] cuts;
			string optsource;

			// The split limit of 2 keeps later dashes in the option part, e.g.
			// "A1-Version-FSX-2.0" gives "A1" and "Version-FSX-2.0".
			cuts = source.Split( new char[] { '-' }, 2 );
			if ( cuts.Length > 1 )
			{
				Art    = cuts[ 0 ];
				optsource = cuts[ 1 ];
				string[] optcuts = optsource.Split( new char[] { ',' } );
				// Three or more comma parts leave every field except the article number empty.
				if ( optcuts.Length == 2 )
				{
					ReadNewFSVersion( optcuts[ 0 ] );
					ReadNewFSVersion( optcuts[ 1 ] );
				}
				else if ( optcuts.Length == 1 )
				{
					Undef = CutVersion( optsource );
				}
			}
		}


		private void ReadNewFSVersion( string source )
		{
			int index1 = source.IndexOf( "Version-FS09-" );
			if ( index1 != -1 )
			{
				FS9 = CutVersion( source.Substring( index1 + "Version-FS09-".Length ) );
			}
			else
			{
				int index2 = source.IndexOf( "Version-FSX-" );
				if ( index2 != -1 )
				{
					FSX = CutVersion( source.Substring( index2 + "Version-FSX-".Length ) );
				}
			}
		}


		/// <summary>
		/// Copies characters up to the first '(', e.g. "1.2 (beta)" gives "1.2 " with its trailing
		/// space kept, and text without '(' comes back whole.
		/// </summary>
		public static string CutVersion( string source )
		{
			string rs = "";

			char [] chars = source.ToCharArray();
			for (int i = 0; i < chars.Length; i++ )
			{
				char c = chars[ i ];
				if (c == '(' ) break;
				rs += source[ i ];
			}
			return rs;
		}
	}

}
