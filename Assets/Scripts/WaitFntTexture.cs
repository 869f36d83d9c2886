using UnityEngine;
using System.Collections;
using ObteRia;

/// <summary>
/// Wait and set GAMEOBJECT texture from COMMON register.
/// </summary>
public class WaitFntTexture : MonoBehaviour
{
    /// <summary>
    /// Текстура в CommonRegistry явл. обязательной.
    /// </summary>
    public string textureName = string.Empty;


    /// <summary>
    /// Invoke loop method.
    /// </summary>
    private void Start()
    {
        // With no name the coroutine never starts and the component stays attached.
        if (!string.IsNullOrEmpty(textureName))
        {
            StartCoroutine("WaitAndSet");
        }
    }


    /// <summary>
    /// Loop method.
    /// </summary>
    IEnumerator WaitAndSet()
    {
        // Polls once per frame with no timeout until the texture is registered.
        while (!Reg.Cont("COMMON", textureName))
        {
            yield return null;
        }

        renderer.material.mainTexture = Reg.Get<Texture2D>("COMMON", textureName);

        // Removes only this component, not the GameObject.
        Destroy(this);
    }
}
