/*
 * Port numbers for the device monitor web service and websocket servers and for the product
 * application. As static readonly fields, they are read at run time instead of being copied into
 * callers at compile time.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn
{
	public static class PortNumbers
	{
		#region SYSTEM MONITOR WEB SERVICES

		public static readonly int WEBSERVICE_SATURN_DEVICE_MONITOR = 12004;

		public static readonly int WEBSOCKETSERVER_SATURN_DEVICE_MONITOR = 12005;

		public static readonly int WEBSOCKETSERVER_SATURN_SMART_UPDATE = 12007;

		#endregion SYSTEM MONITOR WEB SERVICES

		#region PRODUCT APPLICATION
			public static readonly int WEBSERVICE_PRODUCT_APPLICATION = 21301;
			
			public static readonly int FILE_SYSTEM_SERVER = 21302;

			public static readonly int DATA_PORT_BASE = 21303;
		#endregion
}
}
