// Stand-in for WeaponTrail, the knife's trail renderer: keeps the recent positions, draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    /// <summary>Seconds a point stays in the trail.</summary>
    public float lifetime = 0.2f;

    private readonly List<(Vector3 position, float time)> points = new List<(Vector3 position, float time)>();

    public void UpdateTrail(float time, float deltaTime)
    {
        points.Add((transform.position, time));
    }

    public void Iterate(float time)
    {
        points.RemoveAll(point => time - point.time > lifetime);
    }
}
