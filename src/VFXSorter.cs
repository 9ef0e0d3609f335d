/*
 * Collects the renderers of the particle systems on this object and its children, then gives each
 * one the configured sorting layer and order.
 */
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class VFXSorter:MonoBehaviour {
public int sortingOrder;
public string sortingLayer="Default";
private readonly List<Renderer>_allRenderers=new List<Renderer> (  );
/// <summary>
/// Renderers must be gathered before the layer is applied, because the list starts empty;
/// ExecuteInEditMode makes this also run in the editor.
/// </summary>
private void Awake () {
GetAllRenderers (  );
SetRenderingLayerProperties (  );
}
private void SetRenderingLayerProperties () {
foreach (Renderer rend in _allRenderers) {
rend.sortingLayerName=sortingLayer;
rend.sortingOrder=sortingOrder;
}
}
private void GetAllRenderers () {
var particle=gameObject.GetComponent<ParticleSystem> (  );
var childParticles=GetComponentsInChildren<ParticleSystem> (  );
if (particle!=null){_allRenderers.Add(gameObject.GetComponent<Renderer>(  ));
}
foreach (var child in childParticles) {
_allRenderers.Add(child.GetComponent<Renderer>(  ));
}
}
}
