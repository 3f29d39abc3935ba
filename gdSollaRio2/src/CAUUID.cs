namespace gdSollaRio2
{
	using System;
	using System.Drawing.Design;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Helper struct to pass an array of property pages to a COM object.
	/// </summary>
	[ComVisible(false)]
	public struct CAUUID
	{
		/// <summary>
		/// Number of elements in the array.
		/// </summary>
		private uint cElems;
		/// <summary>
		/// Pointer to a coTaskMem'ed array of CLSIDs.
		/// </summary>
		private IntPtr pElems;
		
		/// <summary>
		/// Convenience method helps you to set the pages.
		/// </summary>
		/// <param name="thePages"></param>
		public void SetPages(Guid[] thePages)
		{
			cElems = (uint) thePages.Length;
			// Each CLSID takes 16 bytes, so three pages need 48 bytes; this block must be released
			// with CoTaskMemFree.
			pElems = Marshal.AllocCoTaskMem((int) cElems * 16);
			int offset = 0;
			
			for (uint i = 0; i < cElems; i++)
			{
				// ToByteArray yields the 16-byte CLSID memory layout COM expects.
				byte[] bytes = thePages[i].ToByteArray();
				
				for (int j = 0; j < 16; ++j)
				{
					Marshal.WriteByte(this.pElems, offset, bytes[j]);
					
					++offset;
				}
			}
		}
	}
	
}
