// Stand-in for Unity's Rect: 2D rectangle by position and size.
namespace UnityEngine
{
	public struct Rect
	{
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public float x => m_XMin;
		public float y => m_YMin;
		public float width => m_Width;
		public float height => m_Height;
	}
}
