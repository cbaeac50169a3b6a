/*
 * Destroys a target object, by default its own, when its own object is clicked, unhooking the
 * click handler before destroying.
 */
using UnityEngine;

public class ClickDestroyObject : MonoBehaviour 
{
    public GameObject TargetObject;

    void Start()
    {
        if(TargetObject == null)
        {
            TargetObject = this.gameObject;
        }
        UIEventListener.Get(this.gameObject).onClick += this.DestroySelf;
    }

    public void DestroySelf()
    {
        // Passes null to reach the overload whose signature matches the click handler.
        this.DestroySelf((GameObject)null);
    }

    protected void DestroySelf(GameObject obj)
    {
        UIEventListener.Get(this.gameObject).onClick -= this.DestroySelf;
        Destroy(TargetObject);
    }
    
}
