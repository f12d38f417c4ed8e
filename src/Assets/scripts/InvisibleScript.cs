using UnityEngine;

/// <summary>
/// Sets the render queues for all of the materials in an object.
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class InvisibleScript : MonoBehaviour {

	[SerializeField]
	protected int[] m_queues = new int[]{3000};

	protected void Awake() {
		Material[] materials = gameObject.GetComponent<Renderer>().materials;
		for (int i = 0; i < materials.Length && i < m_queues.Length; ++i) {
			materials[i].renderQueue = m_queues[i];
		}
	}
}
