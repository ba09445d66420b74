/*
 * Immutable bundle of a product model, serial number, component id and tag, set once through the
 * constructor. The setters are private, so the values cannot change afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
    public class TelemetryInfo
    {
        public TelemetryInfo(ProductModel model, uint serial, string componentId, string tag)
        {
            this.ProductModel = model;
            this.SerialNumber = serial;
            this.ComponentID = componentId;
            this.Tag = tag;
        }

        public ProductModel ProductModel { get; private set; }
        public uint SerialNumber { get; private set; }
        public string ComponentID { get; private set; }
        public string Tag { get; private set; }
    }
}
