namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The list the builders of this namespace fill: the parameter-list transfer list, seen as an
    /// <see cref="IParameterList"/>.
    /// </summary>
    public class ParameterList : Framework.Components.PLTM.ParameterList, IParameterList
    {
        /// <inheritdoc />
        bool IParameterList.IsBinary
        {
            get { return IsBinary; }
        }

        /// <inheritdoc />
        ReadOnlyCollection<IParameterListItem> IParameterList.Parameters
        {
            get { return new ReadOnlyCollection<IParameterListItem>(Parameters.Select(p => p as IParameterListItem ?? new ParameterListItem(p.Value)).ToList()); }
        }
    }
}
