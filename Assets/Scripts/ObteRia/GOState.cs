/*
 * Captures a GameObject's local transform, active flag, renderer enabled flag and color into a
 * plain object. The state can be put back on an object later, or written to and read from text.
 * Create and Recover copy between a live object and a state. Serialize and Deserialize convert a
 * state to and from text using the ParserExtensions formats.
 */
using UnityEngine;
using System.Collections;

namespace ObteRia {

// Custom struc para guardar el estado de un GO. Usado en Undo.
public class GOState {
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
    public bool active;
    /// <summary>
    /// Stays false when the captured object has no Renderer, and Recover likewise leaves the flag
    /// alone on objects without one.
    /// </summary>
    public bool renderer;
    public Color color;

    public GOState(){}

    // Rellena un GOState a partir de un GO.
    public static GOState Create(GameObject go){
      GOState state = new GOState();
      state.position = go.transform.localPosition;
      state.rotation = go.transform.localRotation;
      state.scale    = go.transform.localScale;
      state.active   = go.active;
      Renderer rend = go.renderer;
      if(rend != null){
        state.renderer = rend.enabled;
      }
      state.color    = Sprt.GetColor(go);
      return state;
    }

    // Pone los datos de un GOState a un GO.
    public static void Recover(GameObject go, GOState state){
      // Values are local, so restoring under a different parent places the object relative to that
      // parent.
      go.transform.localPosition = state.position;
      go.transform.localRotation = state.rotation;
      go.transform.localScale    = state.scale;
      go.active = state.active;
      Renderer rend = go.renderer;
      if(rend != null){
        rend.enabled = state.renderer;
      }
      Sprt.SetColor(go, state.color, true);
    }

    // Serializa a un string
    public string Serialize(){
      // Produces "key, value" pairs such as "position, Vector3(...), ..., active, true, ...",
      // which Deserialize splits back into the same six keys.
      string str = string.Empty;
      str+= "position, "+position.ToVector3String();
      str+= ", rotation, "+ rotation.ToQuaternionString();
      str+= ", scale, "   + scale.ToVector3String();
      string res;
      if(active){
        res = "true";
      }else{
        res = "false";
      }
      str+= ", active, "   + res;
      if(renderer){
        res = "true";
      }else{
        res = "false";
      }
      str+= ", renderer, "   + res;
      str+= ", color, "   + color.ToColorString();
      return str;
    }

    // Crea un estado deserializando un string
    public static GOState Deserialize(string str){
      // The string is split into tokens, ParseParamsTween rebuilds the typed values, and
      // iTween.Hash pairs alternating keys and values. Each Get call is passed the new instance's
      // current field value as its second argument.
      Hashtable h = iTween.Hash(str.SplitParamsString().ParseParamsTween());
      GOState state = new GOState();
      state.position = h.Get<Vector3>("position",state.position);
      state.rotation = h.Get<Quaternion>("rotation",state.rotation);
      state.scale    = h.Get<Vector3>("scale",state.scale);
      state.active   = h.Get<bool>("active", state.active);
      state.renderer = h.Get<bool>("renderer", state.renderer);
      state.color    = h.Get<Color>("color",state.color);
      return state;
    }

}
}
