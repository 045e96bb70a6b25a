using System.Windows.Forms;

namespace LanleTor
{
	/// <summary>
	/// Class holds global common objects.
	/// </summary>
	public abstract class CGlobalObjects
	{
		//	
		// Global log object.
		private static CLogEx m_LogEx = new CLogEx();


		//	
		//	Public
		//	
		public static CLogEx Log
		{
			// One shared log instance for the whole process; the helpers in this library write to
			// it.
			get { return m_LogEx; }
		}
	}
}
