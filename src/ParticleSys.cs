/*
 * Uses a ParticleSystem as a hand-driven buffer of still, long-lived particles. Init fills it
 * once, then callers edit the particles array and push it with SetAllParticles. SetParticle
 * records each particle's own alpha so SetAlpha can fade particles without exceeding it. SetPos,
 * SetRandomRot and SetColor change only the array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSys
{
	ParticleSystem particleSystem;
	public ParticleSystem.Particle[] particles;
	ParticleSystem.Particle particle;
	public static List<ParticleSystem> systems = new List<ParticleSystem>();
	Color color;

	/// <summary>
	/// Alpha given to each particle by SetParticle; SetAlpha uses it as that particle's ceiling.
	/// </summary>
	float[] opacityValues;

	public ParticleSys(GameObject _particlesContainer)
	{
		particleSystem = _particlesContainer.GetComponent<ParticleSystem>();
		if(!particleSystem)
		{
			particleSystem = _particlesContainer.AddComponent<ParticleSystem>();
		}
		systems.Add(particleSystem);
	}

	public void Init(int _particlesLength,Material _mat)
	{
		opacityValues = new float[_particlesLength];
		
		// A near-endless lifetime, zero speed and very high emission and simulation rates let one
		// short Simulate call fill the system up to _particlesLength particles, which then stay
		// put.
		var main = particleSystem.main;
		main.maxParticles = _particlesLength;
		main.startLifetime = new ParticleSystem.MinMaxCurve(999999);
		main.startSpeed = new ParticleSystem.MinMaxCurve(0);
		main.simulationSpeed = 999999;

		var emission = particleSystem.emission;
		emission.rateOverTime = new ParticleSystem.MinMaxCurve(999999);

		var particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
		particleSystemRenderer.material = _mat;
		particleSystemRenderer.maxParticleSize = 100;

		particleSystem.Simulate(0.01f);
		particles = new ParticleSystem.Particle[_particlesLength];
		// Reads the simulated particles back, so the ones set below keep their long lifetime.
		particleSystem.GetParticles(particles);
		// Shrinks every particle until SetParticle gives it a real size, so unused slots stay
		// practically invisible.
		for(int n=0;n<particles.Length;n++)
		{
			particles[n].startSize = 0.00001f;
		}


		SetAllParticles();
	}

	/// <summary>
	/// Copies the struct out, edits it and writes it back; the change appears after
	/// SetAllParticles.
	/// </summary>
	public void SetParticle(int i,Vector3 p, float startSize, Color _color)
	{
		particle = particles[i];

		particle.position = p;
		particle.startSize = startSize;

		particle.startColor = _color;
		opacityValues[i] = _color.a;

		particles[i] = particle;
	}
	public void SetPos(int i,Vector3 p){
		particles[i].position = p;	
	}
	public void SetRandomRot(int i){
		 particles[i].rotation = UnityEngine.Random.Range(-180f,180f);
	}
	public ParticleSystem.Particle GetParticle(int i){
		return particles[i];
	}
	public void SetAllParticles()
	{
		particleSystem.SetParticles(particles, particles.Length);
	}

	public void SetGlow(float _mtpl){
		
		for(int n=0;n<particles.Length;n++)
		{
			particles[n].startSize*=_mtpl;
		}
		SetAllParticles();
	}
	public void SetStarsGlow(float _mtpl){
		
		// Affects only indices 0, 3, 6 and so on.
		for(int n=0;n<particles.Length;n+=3)
		{
			particles[n].startSize*=_mtpl;
		}
		SetAllParticles();
	}
	/// <summary>
	/// Caps each particle's alpha at its recorded value. With a recorded alpha of 0.6, an opacity
	/// of 0.8 gives 0.6, 0.3 gives 0.3, and a negative opacity gives 0.
	/// </summary>
	public void SetAlpha(float _opacity)
	{
		for(int n=0;n<particles.Length;n++)
		{
			color = particles[n].startColor;
			if(_opacity <= opacityValues[n])
			{
				if(_opacity<0)
					_opacity=0;

				color.a = _opacity;
			}
			else
			{
				color.a = opacityValues[n];
			}
			particles[n].startColor = color;
		}
		SetAllParticles();
	}
	public void SetColor(int _i, Color _color)
	{
		particles[_i].startColor = _color;
	}
}
