/*
 * Marks methods with a URI template string, which is stored as given and stays null until set, for
 * code that reads the attribute by reflection.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Web
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class WebSocketConnectionAttribute : Attribute
	{
		private string uriTemplate;

		public string UriTemplate
		{
			get
			{
				return this.uriTemplate;
			}

			set
			{
				this.uriTemplate = value;
			}
		}
	}
}
