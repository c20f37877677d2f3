/*
 * Checks that category texts and the localized product count follow the current language of
 * MultiLanguageProvider. The texts come from files such as Category_ii.txt in the working
 * directory, with "language<TAB>text" lines. The second test checks the fallback: an element with
 * only an English text shows it under German, and one with only a German text shows it under
 * English.
 */
using System.IO;
using aeroData.DataModel;
using aeroLang;
using Xunit;

namespace AeroApp.Tests
{
    public class LanguageTests : WorkDirTest
    {
        [Fact]
        public void SwitchingLanguageUpdatesCategoryTexts()
        {
            File.WriteAllText("Category_ii.txt", "de-DE\tSzenerien\nen-EN\tSceneries\n");
            ShopModel model = NewModel();
            ShopCategory category = model.AddCategory("Airports");
            model.AddProduct("AeroTestProduct", "Airports", "");

            // Every test starts in de-DE because WorkDirTest.Dispose switches back to it.
            Assert.Equal("de-DE", MultiLanguageProvider.Instance.GetCurLangName());
            Assert.Equal("Szenerien", category.ElementInfoText);
            Assert.Equal("1 Produkt", category.SubElementCountText);

            MultiLanguageProvider.Instance.SetCurLangName("en-EN");
            Assert.Equal("Sceneries", category.ElementInfoText);
            Assert.Equal("1 product", category.SubElementCountText);
            // Adding a product after the switch turns the count into the English plural.
            model.AddProduct("AeroTestProduct2", "Airports", "");
            Assert.Equal("2 products", category.SubElementCountText);
        }

        [Fact]
        public void MissingTextFallsBackToEnglishThenGerman()
        {
            File.WriteAllText("Category_ii.txt", "de-DE\tNur deutsch\n");
            File.WriteAllText("DCustom_ii.txt", "en-EN\tEnglish only\n");
            ShopModel model = NewModel();
            ShopElement custom = model.TryFindElementByName("DCustom");
            ShopElement misc = model.TryFindElementByName("DMisc");

            Assert.Equal("English only", custom.ElementInfoText);
            MultiLanguageProvider.Instance.SetCurLangName("en-EN");
            Assert.Equal("Nur deutsch", misc.ElementInfoText);
            // An unknown key yields the given default.
            Assert.Equal("no such text", MultiLanguageProvider.Instance.GetValue("NoSuchKey", "no such text"));
        }
    }
}
