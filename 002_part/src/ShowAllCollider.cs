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
		
		if ( showBoxCollider ) {
			
			Gizmos.color = BoxColliderColor;
			
			foreach( BoxCollider b in allBoxCollider ) {
				
				// With no x/z offset, center.y raises the cube above the transform. Otherwise
				// center is used as a world position.
				if ( b.center.x == 0 && b.center.z == 0 ) {
					Gizmos.DrawCube(b.transform.position + (Vector3.up*b.center.y), b.size);
				} else {
					Gizmos.DrawCube(b.center, b.size);
				}
			}
		}
	}
}
