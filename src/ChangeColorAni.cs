using UnityEngine;

public class ChangeColorAni : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    void changeColor()
    {
    }

}
