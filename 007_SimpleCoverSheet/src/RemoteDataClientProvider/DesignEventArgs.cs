using System;

namespace SimpleCoverSheet.RemoteDataClientProvider
{
	/// <summary>
	/// Arguments of <see cref="SimpleCoversheet.Controls.DataConnectionEventHandler"/>.
	/// </summary>
	public class DesignYourCSDataConnectionEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Arguments of <see cref="SimpleCoversheet.Controls.DataSourceEventHandler"/>.
	/// </summary>
	public class DesignYourCSDataSourceEventArgs : EventArgs
	{
	}
}
