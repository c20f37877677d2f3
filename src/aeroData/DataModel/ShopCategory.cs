/*
 * A category node in the shop element tree: it tags itself as "category" and can look up one of
 * its direct children as a product by name.
 */
namespace aeroData.DataModel
{
    public class ShopCategory : ShopElement
    {
        public ShopCategory(string aName) : this(aName, null)
        {
        }

        public ShopCategory(string aName, ShopElement aParent) : base(aName, aParent)
        {
            ElementType = "category";
        }

        /// <summary>
        /// Scans only the direct subElements and stops at the first name match. It returns null
        /// when there is no match or when that first match is not tagged "product"; a later product
        /// with the same name is never reached.
        /// </summary>
        public ShopProduct TryFindProductByName(string aName)
        {
            ShopElement searchedElement = null;
            foreach (ShopElement next in subElements)
            {
                if (next.ElementName == aName)
                {
                    searchedElement = next;
                    break;
                }
            }

            if (null == searchedElement)
            {
                return null;
            }

            if (searchedElement.ElementType == "product")
            {
                return (ShopProduct)searchedElement;
            }
            else
            {
                return null;
            }
        }
    }
}
