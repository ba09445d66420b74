namespace NORVOLOR.Mustang.DataManagement.Entity
{
    /// <summary>
    /// The kinds of stored data item a view can be made from.
    /// </summary>
    public enum EntityType
    {
        /// <summary>Any other item.</summary>
        Unknown,

        /// <summary>A scan (a spectrum or map acquired by scanning the beam).</summary>
        Scan,

        /// <summary>A contact-potential scan.</summary>
        ContactPotentialScan
    }
}
