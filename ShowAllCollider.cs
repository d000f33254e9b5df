using UnityEngine;

[ExecuteInEditMode]
public class ShowAllCollider : MonoBehaviour
{
	
	public bool showBoxCollider;
	
	public Color BoxColliderColor;
	
	private BoxCollider[] allBoxCollider;
	
	
	// Use this for initialization
	void Start ()
	{
		// The collider list is gathered once. Colliders created after Start are not drawn.
		allBoxCollider = GameObject.FindObjectsOfType(typeof(BoxCollider)) as BoxCollider[];
		
	}
	
	void OnDrawGizmos ()
	{
		
		// The list is null until Start runs again, e.g. after the editor recompiles scripts.
		if ( showBoxCollider && allBoxCollider != null ) {
			
			Gizmos.color = BoxColliderColor;
			
			foreach( BoxCollider b in allBoxCollider ) {
				
				// With no x/z offset, center.y raises the cube above the transform. Otherwise
				// the whole center is added to the transform's position.
				if ( b.center.x == 0 && b.center.z == 0 ) {
					Gizmos.DrawCube(b.transform.position + (Vector3.up*b.center.y), b.size);
				} else {
					Gizmos.DrawCube(b.transform.position + b.center, b.size);
				}
			}
		}
	}
}
