/*
 * Plays the audio clip once near the start of each particle-system cycle.
 */
using UnityEngine;

public class PlayParticleSound : MonoBehaviour {
    public ParticleSystem particleSystem;
    public AudioSource Audio;
    public int _numberOfParticles;
	// Use this for initialization
	void Start () {
        _numberOfParticles = particleSystem.particleCount;
	}
	
	// Update is called once per frame
	void Update () {
        // Firing only in the first 0.1 s of the cycle, and only while the source is silent, stops
        // the clip from restarting every frame.
        if (particleSystem.isPlaying && particleSystem.time <= 0.1f && !Audio.isPlaying)
        {
            Audio.PlayOneShot(Audio.clip);
        }
	}
}
