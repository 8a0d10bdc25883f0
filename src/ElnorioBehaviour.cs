/*
 * Caches the component's Transform in Awake and exposes it through the read-only trans property.
 */
using UnityEngine;

public class ElnorioBehaviour : MonoBehaviour
{
    protected Transform m_transform;

    public Transform trans { get { return m_transform; } }

	void Awake() {
        m_transform = this.transform;
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
