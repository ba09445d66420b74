/*
 * Marks a field, one or more times, with the product models it applies to; the constructor stores
 * the given models unchanged in ProductModels.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    using SystemControl.SystemInformation;
    using System;

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class CapabilitySpecificProductModelsAttribute : Attribute {
        public CapabilitySpecificProductModelsAttribute(params ProductModel[] productModels) {
            ProductModels = productModels;
        }

        public ProductModel[] ProductModels { get; set; }
    }
}
