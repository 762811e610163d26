/*
 * Dents a mesh when something hits it hard enough: vertices within a radius of the other object's
 * position are pushed away from it, less the farther out they are. Start must run first, since it
 * caches the mesh, the collider and, in inside-only mode, the average vertex position used to keep
 * pushes heading toward the middle.
 */
using UnityEngine;

public class pcDeformMeshOnCollision : MonoBehaviour
{
	public bool _IsEnabled = true;
	public bool _PlayerOnly = true;
	public float _ForceMul = 1.0f;
	public float _ImpactRadius = 1.0f;
	public bool _UpdateCollider = true;

	public MeshFilter _MeshFilter;
	[Header("Requirements")]
	public float _MinRelativeVelocity = 5.0f;
	public bool _InsideOnly;

	private Mesh _Mesh;
	private Vector3 _MeshCenter = Vector3.zero;
	private MeshCollider _myMeshCollider;
	private float _LastBendTime;

	void Start()
	{
		// Reading MeshFilter.mesh gives this renderer its own mesh instance, so the dents do not
		// change the shared asset.
		_Mesh = _MeshFilter.mesh;
		_myMeshCollider = _MeshFilter.GetComponent<MeshCollider>();

		if (this._InsideOnly)
		{
			for (int i = 0; i < this._Mesh.vertices.Length; i++)
			{
				this._MeshCenter += this._Mesh.vertices[i];
			}
			this._MeshCenter /= (float) this._Mesh.vertices.Length;
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (!_IsEnabled) return;

		if (_PlayerOnly && !collision.gameObject.CompareTag("Player"))
			return;

		// Debounce
		if (Time.time - this._LastBendTime < 1.0f)
			return;

		if (this._MinRelativeVelocity > 0.0f)
		{
			if (collision.relativeVelocity.magnitude < this._MinRelativeVelocity)
			{
				return;
			}
		}

		// The time is stamped only after every filter passes, so rejected hits do not restart the
		// one-second debounce.
		_LastBendTime = Time.time;

		// The other object's pivot, not the contact point, is taken as the impact and converted to
		// mesh-local space to match the vertex coordinates.
		Vector3 collisionPosition = _MeshFilter.transform.worldToLocalMatrix.MultiplyPoint(collision.gameObject.transform.position);
		Vector3[] vertices = _Mesh.vertices;
		for (int i = 0; i < vertices.Length; i++)
		{
			Vector3 fromImpactToVertex = (vertices[i] - collisionPosition);
			// This holds the plain distance, which is what the radius check and the falloff below
			// compare against.
			float distSqr = fromImpactToVertex.magnitude;
			if(distSqr <= _ImpactRadius)
			{
				Vector3 vertexToMove = vertices[i];
				if (!_InsideOnly)
				{
					// The push shrinks with distance: with a radius of 1 and a force of 1, a vertex
					// 0.5 away moves 0.5 and one at the edge moves 0.
					vertexToMove += fromImpactToVertex.normalized * _ForceMul * (1.0f - Mathf.Clamp01(distSqr / _ImpactRadius));
				}
				else
				{
					Vector3 trunkCenterToMovingVertex = _MeshCenter - vertices[i];
					Vector3 movementDirection = fromImpactToVertex.normalized * _ForceMul * (1.0f - Mathf.Clamp01(distSqr / _ImpactRadius));
					// A push is applied only when it points less than 90 degrees from the vertex
					// toward the mesh center, so the surface only moves inward.
					if (Vector3.Angle(trunkCenterToMovingVertex, movementDirection) < 90f)
						vertexToMove += movementDirection;
				}

				vertices[i] = vertexToMove;
			}
		}

		// The edited copy has to be assigned back; changing the array returned by vertices alone
		// leaves the mesh as it was.
		_Mesh.vertices = vertices;

		// Reassigning sharedMesh makes the collider take on the dented shape.
		if (_UpdateCollider)
			_myMeshCollider.sharedMesh = _Mesh;
	}
}
