/*
 * Drives the look and sound of a player's spell: a ground glyph, channel particles and a looping
 * channel sound while casting, then cast particles and a one-shot sound on release, or an
 * interrupt burst. Play_ChannelEffect stores the skill it receives, and Play_CastEffect reads that
 * stored skill, so a channel must start before a cast effect can play. Update runs every frame,
 * shrinking the glyph toward its resting size and fading the channel audio up or down according to
 * fadeChannelASrc, which the play and stop methods only toggle.
 */
using UnityEngine;

public class PlayerCastEffect : MonoBehaviour
{
    /// <summary>
    /// Set by Play_ChannelEffect and read by Play_CastEffect; nothing here clears it, so a later
    /// cast reuses the last channelled skill's texture and sound.
    /// </summary>
    private ScriptableSkill _currentSkill = null;

    [Header("Spell Channeling")]
    [SerializeField]
    private GameObject _groundGlyphObject = null;

    [SerializeField]
    private ParticleSystem _interruptCastEffect = null;
    [SerializeField]
    private ParticleSystem[] _castChannelEffects = new ParticleSystem[2];
    [SerializeField]
    private AudioSource _aSrc = null;
    /// <summary>
    /// When true, Update fades _aSrc toward zero; when false, it fades it toward 0.55.
    /// Play_ChannelEffect clears it only when the skill has a channel sound.
    /// </summary>
    private bool fadeChannelASrc = false;


    [Header("Spell Casting")]
    [SerializeField]
    private ParticleSystem[] castEffects = new ParticleSystem[2];
    [SerializeField]
    private AudioSource castAsrc = null;
    [SerializeField]
    private AudioSource _castInterruptAsrc = null;


    private void Start()
    {
        _groundGlyphObject.SetActive(false);

        // Starting silent with fading on keeps the channel source inaudible until a channel sound
        // is assigned.
        _aSrc.volume = 0;
        fadeChannelASrc = true;
    }

    private void Update()
    {
        // Exponential ease: at 60 fps each frame closes about 16.5/60 ≈ 27% of the gap, so a glyph
        // set to 25.5 by Play_ChannelEffect settles near 8.5 within a fraction of a second; Z
        // scale stays 0.
        _groundGlyphObject.transform.localScale = Vector3.Lerp(_groundGlyphObject.transform.localScale,
                                                               new Vector3(8.5f, 8.5f, 0), 16.5f * Time.deltaTime);

        if (fadeChannelASrc == false)
        {
            // Same easing at rate 2.5 per second, so starting a channel sound is a fade-in toward
            // 0.55 rather than a jump.
            _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0.55f, 2.5f * Time.deltaTime);
        }
        else
        {
            _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0, 2.5f * Time.deltaTime);
        }
    }

    public void Play_InterruptEffect()
    {
        _interruptCastEffect.Play();

        // Random pitch between 1 and 1.105 so repeated interrupts don't sound identical.
        _castInterruptAsrc.pitch = Random.Range(1, 1.105f);
        _castInterruptAsrc.Play();
    }

    public void Play_ChannelEffect(ScriptableSkill _skill)
    {
        _currentSkill = _skill;

        // Skills without a glyph texture leave the glyph hidden, as Start and Stop_ChannelEffect
        // left it.
        if (_currentSkill._channelGroundGlyphTexture != null)
        {
            _groundGlyphObject.GetComponent<MeshRenderer>().material.mainTexture = _currentSkill._channelGroundGlyphTexture;

            // Starting large lets Update's easing toward 8.5 make the glyph appear to contract
            // onto the ground.
            _groundGlyphObject.transform.localScale = new Vector3(25.5f, 25.5f, 0);
            _groundGlyphObject.SetActive(true);
        }

        foreach (ParticleSystem eff in _castChannelEffects)
        {
            if (eff != null)
            {
                // MainModule is a handle onto the particle system, so assigning through this local
                // copy changes the effect itself.
                ParticleSystem.MainModule pMain = eff.main;

                if (_skill._channelEffectIsWorldSpace == true)
                {
                    pMain.simulationSpace = ParticleSystemSimulationSpace.World;
                }
                else
                {
                    pMain.simulationSpace = ParticleSystemSimulationSpace.Local;
                }


                ParticleSystemRenderer pRend = eff.GetComponent<ParticleSystemRenderer>();

                pMain.startColor = _currentSkill._channelEffectColor;
                // The glyph tint is set inside the loop, so it only changes when at least one
                // channel effect slot is filled.
                _groundGlyphObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", _currentSkill._channelEffectColor);
 

                if (_skill._channelEffectTexture != null)
                    pRend.material.mainTexture = _skill._channelEffectTexture;

                // Inside the loop, so the clip restarts once per non-null channel effect; pitch is
                // picked from a 0.0105-wide band above _channelSoundPitch.
                if (_skill._channelSound != null)
                {
                    _aSrc.clip = _skill._channelSound;
                    _aSrc.pitch = Random.Range(_skill._channelSoundPitch, _skill._channelSoundPitch + 0.0105f);
                    _aSrc.Play();
                    fadeChannelASrc = false;
                }


                eff.Play();
            }
        }
    }

    public void Stop_ChannelEffect()
    {
        _groundGlyphObject.SetActive(false);

        foreach (ParticleSystem eff in _castChannelEffects)
        {
            if (eff != null)
            {
                eff.Stop();
            }
        }

        fadeChannelASrc = true;
    }

    public void Play_CastEffect()
    {
        // Without a prior channel there is no skill to take the texture and sound from, so nothing
        // plays.
        if (_currentSkill == null) return;

        foreach (ParticleSystem eff in castEffects)
        {
            if (eff != null)
            {
                ParticleSystemRenderer pRend = eff.GetComponent<ParticleSystemRenderer>();

                if (_currentSkill._channelEffectTexture != null)
                    pRend.material.mainTexture = _currentSkill._channelEffectTexture;

                eff.Play();
            }
        }

        // A skill without a cast sound ends the method here, before Stop_ChannelEffect;
        // PlayerCasting.Reset_CastConditions stops the channel afterwards in either case.
        if (_currentSkill._castSound == null) return;

        castAsrc.pitch = Random.Range(_currentSkill._castSoundPitch, _currentSkill._castSoundPitch + 0.0105f);
        castAsrc.PlayOneShot(_currentSkill._castSound);

        Stop_ChannelEffect();
    }
}
