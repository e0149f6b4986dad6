/*
 * Exposes the header's Text so game-over code can set the 'Level n' label.
 */
using UnityEngine;

public class MilestoneHeader : MonoBehaviour {
  
  public UnityEngine.UI.Text title;
}
