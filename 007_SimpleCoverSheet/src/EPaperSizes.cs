namespace SimpleCoversheet
{
	/// <summary>
	/// Enumeartion of paper sizes
	/// </summary>
	public enum EPaperSizes
	{
		/// <summary>
		/// ISO 216 (series A)
		/// </summary>
		epsISO216_A = 0x0001,
		/// <summary>
		/// ISO 216 (series B)
		/// </summary>
		epsISO216_B = 0x0002,
		/// <summary>
		/// ISO 269 (series C)
		/// </summary>
		epsISO269_C = 0x0004,
		/// <summary>
		/// ISO 217 (series SRA)
		/// </summary>
		epsISO217_SRA = 0x0008,
		/// <summary>
		/// Russian 0 paper size
		/// </summary>
		epsD0 = 0x0010,
		/// <summary>
		/// American paper sizes
		/// </summary>
		epsAmerican = 0x0020, 
		/// <summary>
		/// English paper sizes
		/// </summary>
		epsEnglishPaper = 0x0040,
		/// <summary>
		/// English books paper sizes
		/// </summary>
		epsEnglishBook = 0x0080
	}

}
