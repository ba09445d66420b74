using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Can use this to show a template in a datagrid cell when binding to a custom template declared in xaml
    /// </summary>
	/// <example>
	///  <DataGridTemplateColumn Header="Date and Time">
	/// 	<DataGridTemplateColumn.CellTemplate>
    /// 	 <DataTemplate >
	/// 		<Themes:CalendarControl />
	/// 	</DataTemplate>
	/// 	</DataGridTemplateColumn.CellTemplate>
	/// </DataGridTemplateColumn>
	///<DataGrid.Columns>
	/// <local:DataGridBoundTemplateColumn Header="Date &amp; Time" Binding="{Binding DateTime, Converter={StaticResource DateTimeConverter}}" TemplateName="CalendarControl" />
	///</DataGrid.Columns>
	/// </example>
    public class DataGridBoundTemplateColumn : DataGridBoundColumn
    {
        public string TemplateName
        {
            get;set;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            ContentControl content = new ContentControl();
            // FindResource searches upward from the cell, so TemplateName must be a DataTemplate
            // key reachable from the grid or application resources; a missing key throws
            // ResourceReferenceKeyNotFoundException, and a resource of another type throws on the
            // cast.
            content.ContentTemplate = (DataTemplate)cell.FindResource(TemplateName);
            // The column's Binding becomes the content, so the template's DataContext is the bound
            // value rather than the row item.
            content.SetBinding(ContentControl.ContentProperty, this.Binding);
            return content;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Editing shows the same template as display, so any editing must be done by controls
            // inside the template.
            return GenerateElement(cell, dataItem);
        }
    }
}
