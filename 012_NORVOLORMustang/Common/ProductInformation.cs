using System;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// The id of the product that runs in this process.
    /// </summary>
    public static class ProductInformation
    {
        /// <summary>
        /// The process environment variable that keeps the product id. Logging configurations read
        /// it, for example log4net's %env{NORVOLOR_PRODUCT_ID} in a file name.
        /// </summary>
        private const string ProductIdVariable = "NORVOLOR_PRODUCT_ID";

        /// <summary>
        /// Sets the id of the product that runs in this process. Call it before the first logger is
        /// obtained, so that the logging configuration reads the id.
        /// </summary>
        /// <param name="productId">The product id, such as "Extender".</param>
        public static void SetCurrentProductId(string productId)
        {
            Environment.SetEnvironmentVariable(ProductIdVariable, productId);
        }
    }
}
