/*
 * Spawns the current universe skin's particle prefab under this object, then keeps the container
 * following the player on X and Z while keeping its own height.
 */
using UnityEngine;

public class AmbientParticlesContainer : MonoBehaviour 
{
	public GameObject player;

	void Start () 
	{
		GameObject skinObjectParticles = Instantiate (ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().ParticlesPrefab, this.transform);
		skinObjectParticles.SetActive(true);
		this.transform.position = player.transform.position;
	}

	void Update () 
	{
		this.transform.position = new Vector3(player.transform.position.x, this.transform.position.y, player.transform.position.z);
	}
}
