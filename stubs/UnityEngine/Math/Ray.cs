// Stand-in for Unity's Ray: origin and normalised direction, as made by Camera.ScreenPointToRay.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin, m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin => m_Origin;
		public Vector3 direction => m_Direction;
	}
}
