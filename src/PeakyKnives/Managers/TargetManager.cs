/*
 * Keeps a fixed set of targets on the field during play. It creates three at game start, and each
 * time one is hit or times out it creates a replacement unless generation is paused. Game over and
 * level up pause generation and destroy every tracked target, while game start resets the count
 * and refills. A hit also fires the hit event, triggers the explosion and score effects, and
 * removes the struck target.
 */
using PeakyKnives.Objects;
using System.Collections.Generic;
using UnityEngine;

namespace PeakyKnives.Managers
{
public class TargetManager : MonoBehaviour
{
	private EffectsManager effectsManager;
	private LevelManager levelManager;
    private ExplodeManager explodeManager;
    
    [SerializeField] private TargetGrid targetGrid;

	[SerializeField] [Range(0, 1)] private float temporaryTargetProbability;

	[SerializeField] [MinMaxSlider(0, 100)] private Vector2 movingTargetMinMaxSpeeds;
	[SerializeField] [MinMaxSlider(0, 100)] private Vector2 temporaryTargetMinMaxLifetime;

	private int maxNumberOfTargets = 3;
	private int currentNumberOfTargets;

	private bool isPaused = false;

	private List<Target> instancedTargets = new List<Target>();

	private void Awake()
	{
		NotificationManager.Subscribe(this, "OnGameStart");
		NotificationManager.Subscribe(this, "OnGameOver");
		NotificationManager.Subscribe(this, "OnLevelUp");

		effectsManager = FindObjectOfType<EffectsManager>();
		levelManager = FindObjectOfType<LevelManager>();
        explodeManager = FindObjectOfType<ExplodeManager>();
	}

    public void TargetHit(TargetPart.PartType partType, Target target)
    {
		NotificationManager.FireEvent("OnTargetHit", partType);

        // A center hit passes a flagged explosion with value 2; any other part passes 1.
        explodeManager.Explode(target, partType == TargetPart.PartType.Center, partType == TargetPart.PartType.Center ? 2 : 1);

		effectsManager.SpawnHitScorePop(partType, target.transform.position);
		effectsManager.SpawnHitParticles(target, partType);

		target.Disappear(1);

		// The live count drops for the removed target before the check, so the replacement keeps
		// the field size. While paused, CreateTarget returns before touching the count.
		if (--currentNumberOfTargets <= maxNumberOfTargets) CreateTarget();
	}

	public void TargetTimeout()
	{
		if (--currentNumberOfTargets <= maxNumberOfTargets) CreateTarget();
	}

	public void StartGeneration()
	{
		currentNumberOfTargets = 0;
		isPaused = false;
		GenerateInitialTargets();
	}

	public Transform GetPersistentTarget()
	{
		for(int i = 0; i < instancedTargets.Count; i++)
		{
			// The Unity bool check skips list entries whose objects were destroyed. The first live
			// target with no timer set is returned, or null if there is none.
			if(instancedTargets[i] && !instancedTargets[i].isTimerSet)
			{
				return instancedTargets[i].transform;
			}
		}
		return null;
	}

	private void CreateTarget()
	{
		if (isPaused) return;

		Target target = GetTarget();
		
		instancedTargets.Add(target);

		currentNumberOfTargets++;

		// Simple targets get a lifetime timer only when the level allows it and the roll passes,
		// e.g. about three in ten with probability 0.3. Every other target type always gets a
		// timer, fed with a speed drawn from the moving range.
		if (target is SimpleTarget)
		{
			if (levelManager.CurrentLevel.spawnTemporaryTargets && Random.value < temporaryTargetProbability)
				target.SetTimer(GetTemporalTargetLifetime());
		}
		else
		{
			target.SetTimer(GetMovingTargetSpeed());
		}
	}

	private Target GetTarget()
	{
		Target target = levelManager.CurrentLevel.GetTarget();

		// When the current level yields no target, the shared assets supply one. The copy is
		// parented under this manager.
		if (target == null) target = levelManager.CommonAssets.GetTarget();

		return Instantiate(target, transform);
	}

	private float GetMovingTargetSpeed()
    {
        return Random.Range (movingTargetMinMaxSpeeds.x, movingTargetMinMaxSpeeds.y);
    }

    private float GetTemporalTargetLifetime()
    {
        return Random.Range (temporaryTargetMinMaxLifetime.x, temporaryTargetMinMaxLifetime.y);
    }

	private void GenerateInitialTargets()
	{
		for (int i = 0; i < maxNumberOfTargets; i++)
		{
			CreateTarget();
		}
	}

	private void CleanTargets()
	{
		for (int i = 0; i < instancedTargets.Count; i++)
		{
			if (instancedTargets[i])
				Destroy(instancedTargets[i].gameObject);
		}

		instancedTargets.Clear();
	}

	private void OnGameStart() { StartGeneration(); }
	private void OnGameOver() { isPaused = true; CleanTargets(); }
	private void OnLevelUp() { isPaused = true; CleanTargets(); }
}
}
