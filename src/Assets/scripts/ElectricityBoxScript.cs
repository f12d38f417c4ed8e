/*
 * Keeps a box dark and showing its closed texture frame until ConnectionDone is called. That call
 * removes its child physics bodies, moves every child renderer to the open frame and turns the
 * light back on.
 */
using UnityEngine;

public class ElectricityBoxScript : MonoBehaviour {

    private Light onLight;
    private Vector2 closedOffset = new Vector2(0f, 0.5f);
    private Vector2 openOffset = new Vector2(0.5f, 0.5f);

    private void Start() {
        foreach (Light light in gameObject.GetComponentsInChildren<Light>()) {
            // Every child light is switched off, but only the last one visited is kept and later
            // turned on.
            onLight = light;
            onLight.enabled = false;
        }
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
            renderer.material.mainTextureOffset = closedOffset;
        }
    }

    public void ConnectionDone() {
        foreach (Rigidbody2D body in gameObject.GetComponentsInChildren<Rigidbody2D>()) {
            Destroy(body);
        }
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
            renderer.material.mainTextureOffset = openOffset;
        }
        onLight.enabled = true;
    }
}
