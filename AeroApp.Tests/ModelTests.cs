using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using aeroData.DataModel;
using aeroInfo;
using aeroInterConn;
using aeroManager;
using Xunit;

namespace AeroApp.Tests
{
    public class ModelTests : WorkDirTest
    {
        [Fact]
        public void NewerVersionMarksOnlyTheProductWithThatArticleNumber()
        {
            ShopModel model = NewModel();
            ShopProduct product = model.AddProduct("AeroTestProduct", "DFScenery", "");
            product.ArticleNumber = "1001";
            product.Version = "1.0";
            product.FSPath = @"C:\Games\FSX";
            ShopProduct other = model.AddProduct("AeroOtherProduct", "DMisc", "");
            other.ArticleNumber = "1002";
            other.Version = "1.0";

            int found = model.FindArticleNumberAndSetNewVersion(new ProductVersionUpdate("1001-2.0(2026)"));

            Assert.Equal(1, found);
            Assert.Equal("2.0", product.NewVersion);
            Assert.True(product.IsFindNewVersion);
            Assert.Equal("+", product.ElementNewInfo);
            Assert.Equal("", other.NewVersion);
            Assert.False(other.IsFindNewVersion);
            Assert.Equal("", other.ElementNewInfo);
            Assert.Equal(0, model.FindArticleNumberAndSetNewVersion(new ProductVersionUpdate("1001-0.9")));
        }
    }
}
