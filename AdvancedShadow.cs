/*
 * Picks a shadow and ambient-occlusion setup from the global quality setting when the scene
 * starts, removing child objects and swapping the renderer's material to match. At qualities 2 and
 * 3 the component stays alive, unless DestroyAfterLoad was already set, so a later hit from the
 * chassie layer can remove the shadow. Otherwise it removes itself after setup.
 */
using UnityEngine;

public class AdvancedShadow : MonoBehaviour {
	public Transform AmbientOcclusion;
	public Transform Shadow;
	public Material MatLow;
	public Material MatHigh;
	public bool DestroyAfterLoad;
	public float LightDirection = 1;
	
	void Start () {
		int s = GlobalInit.Setting.Quality;
		switch(s)
		{
			case 0:
				if(AmbientOcclusion != null)
				{
					Destroy(AmbientOcclusion.gameObject);
					AmbientOcclusion = null;
				}
				
				if(Shadow != null)
				{
					Destroy(Shadow.gameObject);
					Shadow = null;
				}
					
				renderer.material = MatLow;
				DestroyAfterLoad = true;
				break;
			
			case 1:
				if(Shadow != null)
				{
					Destroy(Shadow.gameObject);
					Shadow = null;
				}
				
				renderer.material = MatLow;
				DestroyAfterLoad = true;
				break;
			
			case 2:
 				if(Shadow != null)
				{	
					// AngleAxis takes degrees, so a LightDirection of 90 turns the shadow a
					// quarter turn about world Y.
					Shadow.transform.rotation = Quaternion.AngleAxis(LightDirection, Vector3.up);
				}
 				renderer.material = MatHigh;
				break;
			case 3:
  				if(Shadow != null)
				{	
					Shadow.transform.rotation = Quaternion.AngleAxis(LightDirection, Vector3.up);
				}
 				renderer.material = MatHigh;
				break;
			
			// Any other quality value drops both objects but leaves the material unchanged.
			default:
				if(AmbientOcclusion != null)
				{
					Destroy(AmbientOcclusion.gameObject);
					AmbientOcclusion = null;
				}
				
				if(Shadow != null)
				{
					Destroy(Shadow.gameObject);
					Shadow = null;
				}
					
 				DestroyAfterLoad = true;
				break;
		}
  
 		if(DestroyAfterLoad)
		{
			Destroy(this);
		}
	}
	
	void OnCollisionEnter(Collision info)
	{
		if(Shadow != null && info.collider.gameObject.layer == LayerMask.NameToLayer("chassie"))
		{
			Destroy(Shadow.gameObject);
			Shadow = null;
		}
	}
}
