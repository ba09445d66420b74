namespace NORVOLOR.Mustang.Data.Image
{
    /// <summary>An X-ray map: the counts of an element's line at each pixel.</summary>
    public class XrayMapImage : ImageData
    {
    }

    /// <summary>A quantitative map: an element's concentration at each pixel.</summary>
    public class QuantMapImage : ImageData
    {
    }

    /// <summary>An X-ray map from a fitted (FLS) spectrum at each pixel.</summary>
    public class FlsMapImage : ImageData
    {
    }

    /// <summary>An X-ray map acquired with a wavelength-dispersive spectrometer.</summary>
    public class WdsXrayMapImage : ImageData
    {
    }
}
