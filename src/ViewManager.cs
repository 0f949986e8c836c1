using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewManager<T> where T : ViewController
{
    public delegate void ViewChangedHandler(ViewManager<T> viewManager);
    public event ViewChangedHandler viewChangedEvent;
    public ViewManager(Accessor accessor, Transform root) { }
    public T CurrentController { get { throw null; } }
    public void Show<U>() where U : T { }
    public void Hide<U>() where U : T { }
    public U GetController<U>() where U : T { throw null; }
    public void Back() { }
    public void HideCurrent() { }
    public void ResetQueue() { }
}
