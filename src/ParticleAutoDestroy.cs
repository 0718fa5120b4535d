/*
 * Destroys its GameObject once the attached particle system has no live particles.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour {
		
   
   ParticleSystem ps;
   public void Start()
   {	
       ps = GetComponent<ParticleSystem>();
   }
 
   public void Update() {
       if (ps && !ps.IsAlive())
       {
           Destroy(gameObject);
       }
   }
}
