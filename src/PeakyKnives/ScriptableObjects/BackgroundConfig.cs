/*
 * Asset holding a background sprite, a decorations object, and shadow and subsurface colors,
 * created from the PeakyKnives asset menu.
 */
using UnityEngine;

namespace PeakyKnives.ScriptableObjects
{
    [CreateAssetMenu(fileName = "BackgroundConfig", menuName = "PeakyKnives/Background Config")]
    public class BackgroundConfig : ScriptableObject
    {
        [SerializeField] public Sprite backgroundSprite;
        [SerializeField] public GameObject decorations;
        [SerializeField] public Color shadowColor;
        [SerializeField] public Color subsurfaceColor;
    }
}
