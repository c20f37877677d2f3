/*
 * Builds and maintains the shop's element tree: a home element plus top-level categories, each
 * holding products read from the per-product subkeys of one HKLM registry key. Init fills this
 * tree and then creates the MAeroStyle helper, checks for a software update and loads product
 * info, reporting progress through the RequestMessage delegate. Most other members expect Init to
 * have run, because they walk Elements or call AeroStyle. The activation-key and data-update paths
 * change product objects and write single values back into the product's registry subkey.
 * Diagnostic text builds up in m_strLogMSG through WriteLogString.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using aeroLang;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using aeroManager;

namespace aeroData.DataModel
{
	public class ShopModel: INotifyPropertyChanged
	{
		/// <summary>
		/// Top-level list, null until InitKategorien runs. Several loops iterate it with
		/// ShopCategory as the loop type, so any entry of another type makes those loops throw
		/// InvalidCastException.
		/// </summary>
		private ObservableCollection<ShopElement> elements;
		private ShopElement selectedElement;
		private MAeroStyle aeroStyle;
		/// <summary>
		/// Progress callback taking a message key, the current value, a step and the next value. It
		/// starts as the no-op DummyRequestMessage, a caller may replace it before Init, and Init
		/// restores the no-op at the end.
		/// </summary>
		public DRequestMessage RequestMessage;
		/// <summary>
		/// Backing delegate for the explicitly implemented PropertyChanged event.
		/// </summary>
		private PropertyChangedEventHandler propertyChangedHandler;
		private ShopUser user = new ShopUser();
		/// <summary>
		/// Value names inside each product subkey; the *.exe names are probed in a fixed order by
		/// ReadRegInitProds to find the product's sim path.
		/// </summary>
		private static string regProdPath = "ProdPath"; //$NON-NLS$
		private static string regActivationKey = "ActivationKey"; //$NON-NLS$
		private static string regProductsKeyPath = "SOFTWARE\\WoW6432Node\\Airport_Files\\aes_project"; //$NON-NLS$
		private static string regDataStateFile = "DataStateFile"; //$NON-NLS$
		private static string regFilesDestPath = "FilesDestPath"; //$NON-NLS$
		private static string regUfiFilePath = "UfiFilePath"; //$NON-NLS$
		private static string regArticleNumber = "ArticleNumber"; //$NON-NLS$
		private static string regRelease = "Release"; //$NON-NLS$
		private static string regSerNumber = "SerNumber"; //$NON-NLS$
		private static string regAnoFlightSim = "AnoFlightSim.exe"; //$NON-NLS$
		private static string regAnoprojFsx = "Anoproj_fsx.exe"; //$NON-NLS$
		private static string regAnoprojPx = "Anoproj_px.exe"; //$NON-NLS$
		private static string regAnoprojFs9 = "Anoproj_fs9.exe"; //$NON-NLS$
		private static string regAnoCfgFs9 = "AnoCfg_fs9.exe"; //$NON-NLS$
		private static string regAnoprojP3d = "Anoproj_p3d.exe"; //$NON-NLS$
		private static string regUninstallExe = "unins000.exe"; //$NON-NLS$
		private static string regFScenery = "FScenery"; //$NON-NLS$
		private static string regSubCategory = "subCategory"; //$NON-NLS$
		/// <summary>
		/// Grows by one "msg : tip" line per WriteLogString call and is never trimmed here.
		/// </summary>
		public string m_strLogMSG = "";
		private ShopHome homeElement = new ShopHome(@"DHome");
		public ShopHome HomeElement
		{
			get
			{
				return homeElement;
			}
		}
		/// <summary>
		/// Default target for RequestMessage, so calls made outside Init do nothing.
		/// </summary>
		public void DummyRequestMessage(string message, int progressvalue, int autostep, int nextprogressvalue)
		{
		}
		public MAeroStyle AeroStyle
		{
			get
			{
				return aeroStyle;
			}
		}
		public ObservableCollection<ShopElement> Elements
		{
			get
			{
				return elements;
			}
			set
			{
				elements = value;
				// An empty property name tells WPF bindings that every property of this object
				// changed.
				OnPropertyChanged("");
			}
		}
		public ShopElement SelectedElement
		{
			get
			{
				return selectedElement;
			}
			set
			{
				selectedElement = value;
				OnPropertyChanged("");
			}
		}
		public ShopUser User
		{
			get
			{
				return user;
			}
		}
		public ShopModel()
		{
			// Ensures RequestMessage is never null, even if Init is called without a
			// caller-supplied handler.
			RequestMessage = new DRequestMessage(DummyRequestMessage);
		}
		public void Init()
		{
			WriteLogString("00000069", "");
			WriteLogString("0000006A", "");
			// Assigned to the field, not the property, so no PropertyChanged is raised here.
			selectedElement = HomeElement;
			RequestMessage(@"DLoadingHomePage", 1, 1, 10);
			WriteLogString("00000072", "");
			WriteLogString("00000075", "");
			WriteLogString("00000074", "");
			InitHome();
			WriteLogString("00000079", "");
			WriteLogString("0000007A", "");
			WriteLogString("00000078", "");
			InitKategorien();
			RequestMessage(@"DLoadingAeroStyle", 10, 1, 70);
			WriteLogString("00000082", "");
			WriteLogString("00000083", "");
			WriteLogString("00000081", "");
			InitAeroStyle();
			RequestMessage(@"DLoadingProducts", 70, 1, 98);
			WriteLogString("00000084", "");
			WriteLogString("0000008B", "");
			WriteLogString("0000008A", "");
			// May end the process through Environment.Exit when the user accepts an update, in
			// which case InitProdInfo never runs.
			InitSoftwareUpdate();
			WriteLogString("0000008D", "");
			WriteLogString("0000008E", "");
			WriteLogString("0000008C", "");
			InitProdInfo();
			RequestMessage(@"DFinislingInitialization", 98, 1, 100);
			// Resets the callback so later RequestMessage calls no longer reach the caller's
			// progress handler.
			RequestMessage = new DRequestMessage(DummyRequestMessage);
			WriteLogString("00000097", "");
			WriteLogString("00000098", "");
		}
		public void CloseWindow()
		{
			// Throws NullReferenceException if InitAeroStyle has not run yet.
			aeroStyle.CloseWindow();
		}
		public void InitHome()
		{
			// Reads DHome_ii.txt from the current directory; icon and image paths become "" when
			// their files are missing.
			string strContent = GetHomeInfoText(HomeElement.ElementName);
			HomeElement.InitElementLanguageTexts(strContent);
			HomeElement.ElementIconPath = GetHomeIconPath();
			HomeElement.ElementImagePath = GetHomeImagePath();
		}
		public void InitAeroStyle()
		{
			aeroStyle = new MAeroStyle(this);
			aeroStyle.Init();
			aeroStyle.WriteAeroClientBlobFile();
		}
		public void InitProdInfo()
		{
			aeroInfo.ProdInfo prodinfos = new aeroInfo.ProdInfo();
			prodinfos.Init(this);
			prodinfos.InitProdInfos();
		}
		public void InitSoftwareUpdate()
		{
			var update = new aeroInfo.UpdateLauncher();
			// Both checks return silently, so a failed launcher init or no newer version lets Init
			// continue.
			if (!update.Init(this)) return;
			if (!update.CheckLocalVersionUpdate()) return;
			var msg = aeroLang.MultiLanguageProvider.Instance.GetValue("MSN1000");
			msg += "\n" + update.NewDotVersion + "\n";
			msg += MultiLanguageProvider.Instance.GetValue("MSN1002");
			var title = MultiLanguageProvider.Instance.GetValue("TITLE0010");
			// Sends the wait state before the modal box blocks the thread.
			RequestMessage(@"DWait", 0, 0, 0);
			var result = MessageBox.Show(msg, title, MessageBoxButton.YesNo);
			switch (result)
			{
				case MessageBoxResult.Yes:
					// If StartUpdate fails, the method returns and startup continues; on success,
					// Exit terminates the process, so the break is never reached.
					if (!update.StartUpdate()) return;
					CloseWindow();
					Environment.Exit(0);
					break;
				default:
					return;
			}
		}
		/// <summary>
		/// Clears the list, adds the three fixed categories in this order, then appends products
		/// from the registry. A product whose ProdPath names an unknown category adds that category
		/// after these three. Always returns true.
		/// </summary>
		public bool InitKategorien()
        {
			if (elements == null)
			{
				elements = new ObservableCollection<ShopElement>();
			}
			elements.Clear();
			var strCategory = @"DFScenery";
			AddCategory(strCategory);
			strCategory = @"DCustom";
			AddCategory(strCategory);
			strCategory = @"DMisc";
			AddCategory(strCategory);
			ReadRegInitProds();
			return true;
        }
		public string GetHomeIconPath()
		{
			string strFilePath = Directory.GetCurrentDirectory() + @"\70x70.png";
			FileInfo info = new FileInfo(strFilePath);
			if ( !info.Exists)
			{
				return "";
			}
			return strFilePath;
		}
		public string GetHomeImagePath()
		{
			string strFilePath = Directory.GetCurrentDirectory() + @"\Home.png";
			FileInfo info = new FileInfo(strFilePath);
			if (!info.Exists)
			{
				return "";
			}
			return strFilePath;
		}
		public string GetCategoryIconPath(string strCategory)
		{
			// Slashes become underscores, so "A/B" looks for "A_B_72x72.png" in the current
			// directory; "" is returned when the file is missing.
			string strFileName = strCategory.Replace('/', '_');
			string strFilePath = Directory.GetCurrentDirectory() + @"\" + strFileName + @"_72x72.png";
			FileInfo info = new FileInfo(strFilePath);
			if (!info.Exists)
			{
				return "";
			}
			return strFilePath;
		}
		public string GetCategoryImagePath(string strCategory)
		{
			string strFileName = strCategory.Replace('/', '_');
			string strFilePath = Directory.GetCurrentDirectory() + @"\" + strFileName + @"_252x155.png";
			FileInfo info = new FileInfo(strFilePath);
			if (!info.Exists)
			{
				return "";
			}
			return strFilePath;
		}
		public string GetCategoryInfoText(string strCategory)
		{
			string strContent = @"";
			string strFileName = strCategory.Replace('/', '_');
			// Looks for "<name>_ii.txt" first, then the shared Category_ii.txt. If neither exists,
			// or reading fails, the result is "", and read errors go only to the console.
			string strFilePath = Directory.GetCurrentDirectory() + @"\" + strFileName + @"_ii.txt";
			StreamReader readerINI = null;
			FileInfo info = new FileInfo(strFilePath);
			if ((!info.Exists))
			{
				strFilePath = Directory.GetCurrentDirectory() + @"\Category_ii.txt";
				 info = new FileInfo(strFilePath);
				if ((!info.Exists))
				{
					
					return strContent;
				}
			}
			try
			{
				readerINI = new StreamReader(strFilePath);
				strContent = readerINI.ReadToEnd();
			}
			catch (Exception Exc)
			{
				Console.Write(Exc.Message, @"Fehler");
			}
			finally
			{
				if ((readerINI != null))
				{
					readerINI.Close();
				}
			}
			return strContent;
		}
		public string GetHomeInfoText(string strCategory)
		{
			string strContent = "";
			// Unlike the category variant, this lookup does no slash replacement and has no
			// fallback file.
			string strFilePath = Directory.GetCurrentDirectory() + @"\" + strCategory + "_ii.txt";
			StreamReader readerINI = null;
			FileInfo info = new FileInfo(strFilePath);
			if (!info.Exists)
			{
				return strContent;
			}
			try
			{
				readerINI = new StreamReader(strFilePath);
				strContent = readerINI.ReadToEnd();
			}
			catch (Exception Exc)
			{
				Console.Write(Exc.Message, @"Fehler");
			}
			finally
			{
				if ((readerINI != null))
				{
					readerINI.Close();
				}
			}
			return strContent;
		}
		/// <summary>
		/// Returns null and adds nothing for an empty name. Missing per-category images fall back
		/// to the shared Category_* file paths without checking that those exist. A null name would
		/// throw in GetCategoryIconPath; AddProduct turns null into "" first.
		/// </summary>
		public ShopCategory AddCategory(string strName)
		{
			ShopCategory category = null;
			if ((strName != ""))
			{
				category = new ShopCategory(strName);
				category.ElementIconPath = GetCategoryIconPath(strName);
				if (category.ElementIconPath == "")
				{
					category.ElementIconPath = Directory.GetCurrentDirectory() + @"\Category_72x72.png";
				}
				category.ElementImagePath = GetCategoryImagePath(strName);
				if (category.ElementImagePath == "")
				{
					category.ElementImagePath = Directory.GetCurrentDirectory() + @"\Category_252x155.png";
				}
				string strContent = GetCategoryInfoText(strName);
				category.InitElementLanguageTexts(strContent);
				elements.Add(category);
			}
			return category;
		}
		/// <summary>
		/// Rejects empty names and any name containing '{', so "{ABC}" is skipped while "Prod1" is
		/// accepted.
		/// </summary>
		private bool IsValidProductKeyName(string strInput)
		{
			bool ret = true;
			if (strInput == "")
			{
				return false;
			}
			char[] buffer = strInput.ToCharArray();
			int sizeBuffer = buffer.Length;
			for (int i = 0; (i < sizeBuffer); i++)
			{
				char charInput = buffer[i];
				if (charInput == '{')
				{
					ret = false;
					break;
				}
			}
			return ret;
		}
		public void WriteLogString(string strMSG, string strTip)
		{
			m_strLogMSG = m_strLogMSG + strMSG + " : " + strTip + "\n";
		}
		/// <summary>
		/// Turns each acceptable subkey of the product key into a ShopProduct placed under the
		/// category named by its ProdPath value. Lines up to the rkeyCfg checks only log whether
		/// each key could be opened. Any SystemException, such as InvalidCastException from a
		/// non-string value, aborts the remaining subkeys and shows a message box. Always returns
		/// true.
		/// </summary>
		public bool ReadRegInitProds()
		{
			try
			{
				RegistryKey rkey = Registry.LocalMachine;
				WriteLogString("1skdjfhklsjdfhs", "");
				WriteLogString("", "----");
				if (rkey != null)
				{
					WriteLogString("2skdjfhklsjdfhs", "");
				}
				else
				{
					WriteLogString("3skdjfhklsjdfhs", "");
				}
				rkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE");
				if (rkey != null)
				{
					WriteLogString("1UUUUUskdjfhklsjdfhs", "");
				}
				else
				{
					WriteLogString("2UUUUUskdjfhklsjdfhs", "");
				}
				RegistryKey rkeyCfg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WoW6432Node\Airport_Files\aes_project");
				if (rkeyCfg != null)
				{
					WriteLogString("skdjfhklsjdfhs", "");
				}
				else
				{
					WriteLogString("1skdjfhklsjdfhsXSD", "");
				}
				if ((rkeyCfg != null))
				{
					string[] subname = rkeyCfg.GetSubKeyNames();
					foreach (string strname in subname)
					{
						WriteLogString("==================", "");
						WriteLogString("PRODUKT: ", strname);
						if (!IsValidProductKeyName(strname))
							continue;
						string strProdName = strname;
						RegistryKey rsubProdsKey = rkeyCfg.OpenSubKey(strname);
						if (rsubProdsKey == null)
							continue;
						// First non-empty value wins, in the order AnoFlightSim, Anoproj_fsx,
						// Anoproj_px, Anoproj_fs9, AnoCfg_fs9, Anoproj_p3d, unins000; the last may
						// still be null.
						string strGFilePath = (string)rsubProdsKey.GetValue(regAnoFlightSim);
						if (strGFilePath == null ||
							strGFilePath == "")
						{
							strGFilePath = (string)rsubProdsKey.GetValue(regAnoprojFsx);
							if (strGFilePath == null ||
								strGFilePath == "") {
								strGFilePath = (string)rsubProdsKey.GetValue(regAnoprojPx);
								if (strGFilePath == null ||
									strGFilePath == "")
								{
									strGFilePath = (string)rsubProdsKey.GetValue(regAnoprojFs9);
									if (strGFilePath == null ||
										strGFilePath == "")
									{
										strGFilePath = (string)rsubProdsKey.GetValue(regAnoCfgFs9);
										if (strGFilePath == null ||
											strGFilePath == "")
										{
											strGFilePath = (string)rsubProdsKey.GetValue(regAnoprojP3d);
											if (strGFilePath == null ||
												strGFilePath == "")
											{
												strGFilePath = (string)rsubProdsKey.GetValue(regUninstallExe);
											}
										}
									}
								}
							}
						}
						string strFSVersion = (string)rsubProdsKey.GetValue(regFScenery);
						string strSubCategory = (string)rsubProdsKey.GetValue(regSubCategory);
						if (strGFilePath == null)
						{
							strGFilePath = "";
						}
						WriteLogString("PRODUKT Name: ", strGFilePath);
						if (strFSVersion == null)
						{
							strFSVersion = "";
						}
						WriteLogString("strProdPathVersion Path: ", strFSVersion);
						// A subkey with neither a sim path nor an FScenery value is not treated as
						// a product.
						if ((strGFilePath == "") && (strFSVersion =="")) 
						{
							continue;
						}
						string strDestPath = (string)rsubProdsKey.GetValue(regFilesDestPath);
						WriteLogString("FilesDestPath: ", strDestPath);
						string strUndFilePath = (string)rsubProdsKey.GetValue(regUfiFilePath);
						WriteLogString("uninsX000 Dic: ", strUndFilePath);
						string strProdPath = (string)rsubProdsKey.GetValue(regProdPath);
						WriteLogString("ProdPath: ", strProdPath);
						string strNewDataState = (string)rsubProdsKey.GetValue(regDataStateFile);
						WriteLogString("NEWState: ", strNewDataState);
						string strArticleNumber = (string)rsubProdsKey.GetValue(regArticleNumber);
						WriteLogString("KeyCode: ", strArticleNumber);
						string strKeyRegProd = (string)rsubProdsKey.GetValue(regActivationKey);
						// Only whether an activation key exists is logged, never its value.
						WriteLogString("LocalKeycode: ", string.IsNullOrEmpty(strKeyRegProd) ? "" : "***");
						string strRelease = (string)rsubProdsKey.GetValue(regRelease);
						WriteLogString("Release: ", strRelease);
						string strSerNr = (string)rsubProdsKey.GetValue(regSerNumber);
						WriteLogString("SerNumber: ", strSerNr);
						// ProdPath selects the category. "DCustom" joins the existing category, an
						// unknown "XYZ" creates category XYZ, and a missing or empty ProdPath
						// makes AddCategory return null, so the product is not added.
						ShopProduct newProd = AddProduct(strProdName, strProdPath, directoryName: "");
						if (newProd != null)
						{
							newProd.NewDataState = strNewDataState ?? "";
							newProd.ProductPath = strDestPath ?? "";
							newProd.ProductUninstallFile = strUndFilePath ?? "";
							newProd.ArticleNumber = strArticleNumber ?? "";
							newProd.KeyRegActProd = strKeyRegProd ?? "";
							newProd.Release = strRelease ?? "";
							newProd.SerialNumber = strSerNr ?? "";
							newProd.FSPath = strGFilePath;
							newProd.Version = strFSVersion;
							newProd.SubCategory = strSubCategory ?? "";
							// Runs after all fields are set, so these searches see ProductPath and
							// the other registry values.
							newProd.FindAESTrafficFile();
							newProd.FindPDFFiles();
							newProd.FindEXEFiles();
							WriteLogString("Added ProdName: ", strProdName);
						}
						else
						{
							WriteLogString("NOT Added ProdName: ", "");
						}
					}
				}
			}
			catch (SystemException exc)                
			{
				MessageBox.Show("Fehler Registry Reader Init with code: " + exc.ToString());
				WriteLogString("Fehler Registry Reader Init with code: ", exc.ToString());
			}
			return true;
		}
		/// <summary>
		/// A non-empty directoryName is used as the icon path; otherwise icon_4.png in the current
		/// directory is used. Only top-level elements are searched for a category whose ElementName
		/// equals strFilePath. Returns null when no category could be found or created.
		/// </summary>
		public ShopProduct AddProduct(string strName, string strFilePath, string directoryName)
		{
			bool flagFound = false;
			ShopProduct newProduct;
			ShopCategory category = null;
			newProduct = new ShopProduct(strName);
			if (directoryName != "")
			{
				newProduct.ElementIconPath = directoryName;
			}
			else
			{
				newProduct.ElementIconPath = Directory.GetCurrentDirectory() + @"\icon_4.png";
			}
			if (strFilePath == "" || strFilePath == null)
			{
				strFilePath = "";
			}
			foreach (ShopCategory elem in elements)
			{
				if (elem.ElementName == strFilePath)
				{
					category = elem;
					flagFound = true;
					break;
				}
			}
			if ((!flagFound))
			{
				category = AddCategory(strFilePath);
			}
			if (category == null)
			{
				return null;
			}
			category.SubElements.Add(newProduct);
			newProduct.ParentCategory = category;
			return newProduct;
		}
		private void OnPropertyChanged(string strName)
		{
			// Copying the handler to a local keeps it from becoming null between the check and the
			// call if a subscriber is removed concurrently.
			PropertyChangedEventHandler propertyChanged = propertyChangedHandler;
			if ((propertyChanged != null))
			{
				propertyChanged(this, new PropertyChangedEventArgs(strName));
			}
		}
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Synchronized locks on this instance, so add and remove on the combined delegate do
			// not race.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChangedHandler -= value;
			}
		}
		public ShopCategory TryFindCategoryByName(string strName)
		{
			ShopElement foundElement = TryFindElementByName(strName);
			if (foundElement != null)
			{
				// A matching element that is not of type DCategory yields null, not the element.
				if (foundElement.ElementType == @"DCategory")
				{
					return (ShopCategory)foundElement;
				}
			}
			return null;
		}
		public ShopElement TryFindElementByName(string strName)
		{
			return TryFindElementByName(null, strName);
		}
		/// <summary>
		/// Depth-first and pre-order: each element is compared before its subtree, and its subtree
		/// before the next sibling. A product named X under the first category is therefore found
		/// before a second top-level category named X. A null startElement searches the top-level
		/// list, and every visited element needs a non-null SubElements.
		/// </summary>
		public ShopElement TryFindElementByName(ShopElement startElement, string strName)
		{
			ObservableCollection<ShopElement> parentCategories = startElement != null
				? startElement.SubElements
				: elements;
			foreach (ShopElement category in parentCategories)
			{
				if (category.ElementName == strName)
				{
					return category;
				} // stop search, return result
				var foundElement = TryFindElementByName(category, strName);
				if (foundElement != null)
				{
					return foundElement;
				}
			}
			return null;
		}
		public void UpdateSelectedProductNewActivationKey()
		{
			// Throws InvalidCastException when the selection is not a ShopProduct, for example the
			// home element set by Init.
			ShopProduct shopProduct = (ShopProduct)SelectedElement;
			UpdateNewActivationKey(shopProduct);
		}
		/// <summary>
		/// Needs a non-empty KeyNewActProd and a created AeroStyle. The new key is written to the
		/// registry before the check, whatever the check's result. A valid key is copied into
		/// KeyBlobActProd and the apps blob file is rewritten. The final result comes from
		/// DeSignProduct, so only scenery products return true; any failed check marks the product
		/// PR_ERROR.
		/// </summary>
		public bool UpdateNewActivationKey(ShopProduct shopProduct)
		{
			bool flagSigned = false;
			if ((shopProduct != null)
				&& ((shopProduct.KeyNewActProd != "")
					&& (AeroStyle != null)))
			{
				WriteActivationKeyInRegistry(shopProduct);
				flagSigned = AeroStyle.CheckActivationKey(shopProduct.ElementName
					,shopProduct.ArticleNumber);
				shopProduct.IsActivationKeyEnabled = flagSigned;
				if (flagSigned)
				{
					shopProduct.KeyBlobActProd = shopProduct.KeyNewActProd;
					AeroStyle.WriteAeroAppsBlobFile();
					flagSigned = true;
				}
			}
			if (flagSigned)
			{
				flagSigned = DeSignProduct(shopProduct);
			}
			else if (shopProduct != null)
			{
				shopProduct.PrStatus = PR_ACT_STATES.PR_ERROR;
			}
			return flagSigned;
		}
		public void UpdateSelectedProductNewData()
		{
			ShopProduct product = (ShopProduct)SelectedElement;
			UpdateNewData(product);
		}
		/// <summary>
		/// Same check as UpdateNewActivationKey without writing a key. On failure only
		/// IsActivationKeyEnabled changes, and PrStatus is left as it was.
		/// </summary>
		public bool UpdateNewData(ShopProduct product)
		{
			bool isSigned = false;
			if ((product != null)
				&& (AeroStyle != null))
			{
				isSigned = AeroStyle.CheckActivationKey(product.ElementName
					, product.ArticleNumber);
				product.IsActivationKeyEnabled = isSigned;
				if (isSigned)
				{
					isSigned = DeSignProduct(product);
				}
			}
			return isSigned;
		}
		/// <summary>
		/// Names are compared case-sensitively. Returns true when the product is null or no subkey
		/// matches, and false only when an exception occurs, for example when write access to HKLM
		/// is denied. NewDataState is cleared only after the registry write succeeds.
		/// </summary>
		public bool ResetNewDataStateInRegistry(ShopProduct product)
		{
			if (product == null)
				return true;
			
			string strProductName = product.ElementName;
			try
			{
				RegistryKey rkeyCfg =
					Registry.LocalMachine.OpenSubKey(regProductsKeyPath);
				if ((rkeyCfg != null))
				{
					string[] subname = rkeyCfg.GetSubKeyNames();
					foreach (string strname in subname)
					{
						if (strname != strProductName)
							continue;
						RegistryKey productSubKey;
						productSubKey = rkeyCfg.OpenSubKey(strname,true);
						if ((productSubKey == null))
							continue;
						productSubKey.SetValue(regDataStateFile, "");
						productSubKey.Close();
						product.NewDataState = "";
						break;
					}
					rkeyCfg.Close();
				}                
			}
			catch ( Exception Exc )
			{
				Console.WriteLine( Exc.ToString() );
				return false;
			}
			return true;
		}
		public bool DeSignProduct(ShopProduct product)
		{
			bool flagSigned = false;
			ShopCategory prodCategory = product.ParentCategory;
			// The update step sets ParentCategory to null, so the body runs at most once.
			// DFScenery de-signs the scenery and returns true; DCustom and DMisc only reset the
			// data state and return false. Any other category, or none, returns false without
			// changes. A null product throws here.
			for (ShopCategory ParentCategory = prodCategory; ParentCategory != null; ParentCategory = null)
			{
				if (ParentCategory.ElementName == @"DFScenery")
				{
					DeSignScenery(product);
					flagSigned = true;
					ResetNewDataStateInRegistry(product);
				}                
				else if (ParentCategory.ElementName == @"DCustom")
				{
					ResetNewDataStateInRegistry(product);
					break;
				}
				else if (ParentCategory.ElementName == "DMisc")
				{
					ResetNewDataStateInRegistry(product);
				}
				else
					return flagSigned;
			}
			return flagSigned;
		}
		public bool DeSignScenery(ShopProduct product)
		{
			// Needs AeroStyle to be created; the result is always true.
			AeroStyle.DeSignScenery(product);
			return true;
		}
		/// <summary>
		/// Same subkey search as ResetNewDataStateInRegistry. KeyRegActProd is updated only after
		/// the value is written, and UpdateNewActivationKey ignores the return value.
		/// </summary>
		public bool WriteActivationKeyInRegistry(ShopProduct product)
		{
			if (product == null)
				return true;
			string strProductName = product.ElementName;
			try
			{
				RegistryKey rkeyCfg = Registry.LocalMachine.OpenSubKey(regProductsKeyPath);
				if ((rkeyCfg != null))
				{
					string[] subname = rkeyCfg.GetSubKeyNames();
					foreach (string strname in subname)
					{
						if (strname != strProductName)
							continue;
						RegistryKey subkey;
						subkey = rkeyCfg.OpenSubKey(strname, true);
						if ((subkey == null))
							continue;
						subkey.SetValue(regActivationKey, product.KeyNewActProd);
						subkey.Close();
						product.KeyRegActProd = product.KeyNewActProd;
						break;
					}
					rkeyCfg.Close();
				}                
			}
			catch ( Exception Exc )
			{
				Console.WriteLine( Exc.ToString() );
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the first non-empty FSPath in category order, then product order, or "" when
		/// there is none.
		/// </summary>
		public string FindAndGetFSXPathValue()
		{
			string strNr = "";
			ObservableCollection<ShopElement> arrayCategories = this.Elements;
			foreach (ShopCategory category in arrayCategories)
			{
				ObservableCollection<ShopElement> arrayProducts = category.SubElements;
				foreach (ShopProduct product in arrayProducts)
				{
					strNr = product.FSPath;
					if (strNr != "")
					{
						return strNr;
					}
				}
			}
			return strNr;
		}
		/// <summary>
		/// Joins the non-empty article numbers with commas and drops the trailing comma, so "A1",
		/// "" and "B2" give "A1,B2".
		/// </summary>
		public string GetArticleNumberList()
		{
			string Nrs = "";
			string strNr = "";
			ObservableCollection<ShopElement> arrayCategories = this.Elements;
			foreach (ShopCategory category in arrayCategories)
			{
				ObservableCollection<ShopElement> arrayProducts = category.SubElements;
				foreach (ShopProduct product in arrayProducts)
				{
					strNr = product.ArticleNumber;					
					if ( strNr != "" )
					{
						Nrs = Nrs + strNr + ",";
					}
				}
			}
			if ((0 < Nrs.Length))
			{
				Nrs = Nrs.Remove(Nrs.Length - 1);
			}
			return Nrs;
		}
		/// <summary>
		/// For each product with a matching article number, FSType selects the FSX or FS9 version.
		/// Other types keep their current NewVersion, and an empty result falls back to
		/// UndefVersion. The count covers products whose IsFindNewVersion is true afterwards.
		/// </summary>
		public int FindArticleNumberAndSetNewVersion(ProductVersionUpdate productVersion)
		{
			int nrFound = 0;
			ObservableCollection<ShopElement> arrayCategories = this.Elements;
			foreach (ShopCategory category in arrayCategories)
			{
				ObservableCollection<ShopElement> arrayProducts = category.SubElements;
				foreach (ShopProduct product in arrayProducts)
				{
					if (product.ArticleNumber != productVersion.ArticleNumber)
						continue;
					switch (product.FSType)
					{
						case PR_FS_TYPE.FSXVersion:
							product.NewVersion = productVersion.FSXVersion;
							break;
						case PR_FS_TYPE.FS9Version:
							product.NewVersion = productVersion.FS9Version;
							break;
					}
					if ((product.NewVersion == ""))
					{
						product.NewVersion = productVersion.UndefVersion;
					}
					if (product.IsFindNewVersion)
					{
						nrFound++;
					}
				}
			}
			return nrFound;
		}
	}	
}
