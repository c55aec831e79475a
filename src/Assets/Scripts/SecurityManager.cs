/*
 * At startup, compares the configured appIdentifier with the running application's identifier. On
 * a mismatch it destroys scriptsGameObject and quits.
 */
using UnityEngine;

public class SecurityManager : MonoBehaviour
{
    public GameObject scriptsGameObject;
    public string appIdentifier;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log(" $$$ appIdentifier : " + appIdentifier);
        Debug.Log(" $$$ Application.identifier : "+ Application.identifier);
        if (appIdentifier != Application.identifier)
        {
            Destroy(scriptsGameObject);
            Application.Quit();
        }
    }
}
