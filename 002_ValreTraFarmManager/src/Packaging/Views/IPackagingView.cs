using System.Collections.Generic;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Views
{
    using System;

    /// <summary>
    /// IPackagingView
    /// </summary>
    public interface IPackagingView : IView
    {
        /// <summary>
        /// Sets the Save Packaging
        /// </summary>
        Action<PackagingData> SavePackaging { set; }

        /// <summary>
        /// Sets the SaveLink
        /// </summary>
        Action<PackagingProductLinkData> SavePackagingLink { set; }

        /// <summary>
        /// Sets the DeleteLink
        /// </summary>
        Action<PackagingProductLinkData> DeletePackagingLink { set; }

        /// <summary>
        /// Displays the packaging
        /// </summary>
        /// <param name="packaging">Packaging data</param>
        /// <param name="products">Product list</param>
        void Display(List<PackagingData> packaging, List<ProductData> products);

        /// <summary>
        /// Setup the system producs
        /// </summary>
        /// <param name="types">the list of types</param>
        void SetupSystemProducts(List<ProductType> types);
    }
}
