/*
 * Drives a ball's sounds from its physics. Each physics step maps the Rigidbody2D's squared speed
 * onto exposed AudioMixer parameters for rolling volume and pitch. Each collision maps the squared
 * relative speed onto hit volume and pitch, then plays a random clip for an obstacle or for
 * another ball. Volumes go through SoundSettings.LinearToDecibel before reaching the mixer, and
 * the mixer must expose every parameter name used here.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class BallSounds : MonoBehaviour
{
    public AudioMixer mixer;

    public AudioSource HitBall;
    public AudioSource HitObstacle;

    public AudioClip[] udari;
    public AudioClip[] udariLoptica;

    private Rigidbody2D rig2d;

    // rolling variables
    private float MinSqrMag;
    [SerializeField] private float MinVolMove;
    [SerializeField] private float LowPitchMove = 0.9f;
    [SerializeField] private float HighPitchMove = 1.3f;
    /// <summary>
    /// Upper end of the squared-speed range; with MinSqrMag left at 0, a squared speed of 981 gives
    /// a fraction of 0.5.
    /// </summary>
    private float MaxSqrMag = 1962f;
    [SerializeField] private float MaxVolMove = 0.3f;

    // hitting variables
    [SerializeField] private float LowPitchHit = 0.7f;
    [SerializeField] private float HighPitchHit = 2f;
    [SerializeField] private float MinVolHit = 0.00625f;
    [SerializeField] private float MaxVolHit = 0.6f;

    private void Start()
    {
        rig2d = GetComponent<Rigidbody2D>();
    }

    //implementirania foo go vrti zvukot za kotralas
    private void FixedUpdate()
    {
        if (rig2d != null)
        {
            // Squared speed maps linearly to volume: with MinVolMove at 0, a squared speed of 981
            // gives 0.5 * 0.3 = 0.15, and the clamp holds faster motion at MaxVolMove.
            var volPct = ((rig2d.velocity.sqrMagnitude - MinSqrMag) / (MaxSqrMag - MinSqrMag)) * (MaxVolMove - MinVolMove) + MinVolMove;
            float sndVol = SoundSettings.LinearToDecibel(Mathf.Clamp(volPct, MinVolMove, MaxVolMove));
            mixer.SetFloat("Rolling Volume", sndVol);

            // The same fraction drives pitch, so 981 gives 0.9 + 0.5 * 0.4 = 1.1.
            var pitchPct = (rig2d.velocity.sqrMagnitude - MinSqrMag) / (MaxSqrMag - MinSqrMag) * (HighPitchMove - LowPitchMove) + LowPitchMove;
            mixer.SetFloat("Rolling Pitch", Mathf.Clamp(pitchPct, LowPitchMove, HighPitchMove));
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (rig2d)
        {
            // Hits use relative velocity, so a glancing blow is quieter than a head-on one; a
            // squared speed of 981 gives a volume of about 0.303 and a pitch of 1.35.
            float volPct = ((coll.relativeVelocity.sqrMagnitude - MinSqrMag) / (MaxSqrMag - MinSqrMag)) * (MaxVolHit - MinVolHit) + MinVolHit;
            float pitchPct = ((coll.relativeVelocity.sqrMagnitude - MinSqrMag) / (MaxSqrMag - MinSqrMag)) * (HighPitchHit - LowPitchHit) + LowPitchHit;

            if (coll.gameObject.CompareTag(Tags.Obstacle))
            {
                // Integer Random.Range excludes its upper bound, so the index stays within the
                // array; udari needs at least one clip.
                int index = Random.Range(0, udari.Length);
                float sndVol = SoundSettings.LinearToDecibel(Mathf.Clamp(volPct, 0, 1));
                mixer.SetFloat("Hit Obstacle Volume", sndVol);
                mixer.SetFloat("Hit Obstacle Pitch", Mathf.Clamp(pitchPct, LowPitchHit, HighPitchHit));

                HitObstacle.clip = udari[index];
                HitObstacle.Play();
            }
            else if (coll.gameObject.CompareTag(Tags.Ball))
            {
                // Both balls in a ball-on-ball collision reach this branch, so each plays its own
                // hit sound.
                int index = Random.Range(0, udariLoptica.Length);
                float sndVol = SoundSettings.LinearToDecibel(Mathf.Clamp(volPct, 0, 1));
                mixer.SetFloat("Hit Ball Volume", sndVol);
                mixer.SetFloat("Hit Ball Pitch", Mathf.Clamp(pitchPct, LowPitchHit, HighPitchHit));

                HitBall.clip = udariLoptica[index];
                HitBall.Play();
            }
        }
    }
}
