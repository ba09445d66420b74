/*
 * Event arguments carrying one item of type T, set by the constructor and read-only to handlers.
 */
using System;
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Web
{
	public class StreamDataEventArgs<T> : EventArgs
	{
		#region CONSTRUCTOR

		public StreamDataEventArgs(T data)
		{
			this.Data = data;
		}

		public T Data
		{
			get;
			private set;
		}

		#endregion CONSTRUCTOR
	}
}
