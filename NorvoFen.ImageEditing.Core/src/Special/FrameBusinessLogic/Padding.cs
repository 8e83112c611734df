namespace NorvoFen.ImageEditing.Core.Special.FrameBusinessLogic
{
	/// <summary />
	public struct Padding
	{
		/// <summary />
		public int Bottom { get; set; }

		/// <summary />
		public int Left { get; set; }

		/// <summary />
		public int Right { get; set; }

		/// <summary />
		public int Top { get; set; }
	}
}
