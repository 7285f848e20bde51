/*
 * Holds a reference to a star Image that is assigned through the public field.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCanvas : MonoBehaviour {

	public Image Star;
}
