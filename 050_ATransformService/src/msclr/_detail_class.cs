namespace msclr
{
	struct _detail_class  
	{
		/// <summary>
		/// _safe_true holds a non-null reference; _safe_false is left null.
		/// </summary>
		public static string _safe_true = dummy_struct.dummy_string;// OK
		public static string _safe_false = null; // will be zero set to 0x00000000
		public struct dummy_struct
		{
			public static readonly string dummy_string = "";
		};
	};
}
