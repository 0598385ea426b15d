// Stands in for the DSProjectData COM library (the disc-authoring project model): the stored state every menu element shares.
namespace DSProjectData
{
	public abstract class DSMenuElement : IDSMenuElement
	{
		protected float _x;
		protected float _y;
		protected float _width;
		protected float _height;

		protected DSMenuElement(int id)
		{
			ID = id;
		}

		public int ID { get; private set; }

		public uint Tag { get; set; }

		public float Rotation { get; set; }

		public virtual FloatRect GetExtent()
		{
			FloatRect rect = new FloatRect();
			rect.fLeft = _x;
			rect.fTop = _y;
			rect.fRight = _x + _width;
			rect.fBottom = _y + _height;
			return rect;
		}

		public void GetPosition(out float x, out float y)
		{
			x = _x;
			y = _y;
		}

		public void SetPosition(float x, float y)
		{
			_x = x;
			_y = y;
		}

		public void SetWidthHeight(float width, float height)
		{
			_width = width;
			_height = height;
		}

		public void GetWidthHeight(out float width, out float height)
		{
			width = _width;
			height = _height;
		}

		public void Move(float dx, float dy)
		{
			_x += dx;
			_y += dy;
		}

		internal DSMenuElement CopyState()
		{
			return (DSMenuElement)MemberwiseClone();
		}
	}
}
