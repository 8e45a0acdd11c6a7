using System;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>
	/// The page of messages a client asks for.
	/// </summary>
	[Serializable]
	public class PageInfo
	{
		public int PageIndex { get; set; }
		public int PageSize { get; set; }
	}
}
