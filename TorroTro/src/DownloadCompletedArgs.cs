/*
 * Event data carrying the DownloadResult of a finished, hash-verified download.
 */
using System;

namespace TorroTro
{
	public  sealed class DownloadCompletedArgs : EventArgs
	{
		public DownloadResult Result { get; set; }
	}
}
