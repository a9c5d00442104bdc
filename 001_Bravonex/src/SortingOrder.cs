/*
 * Copies an Inspector-set sorting order to the particle renderer on the same object at Awake.
 */
using UnityEngine;

/// <summary>
/// Partical System Order設定
/// </summary>
public class SortingOrder : MonoBehaviour {
    [SerializeField] private int sortingOrder;

    private void Awake() {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder=sortingOrder;
    }

}
