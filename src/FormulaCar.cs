/*
 * Deactivates its game object once no camera renders it any longer.
 */
using UnityEngine;
using TMPro;
using System;

[Serializable]
public class FormulaCar
{
    private readonly string _name;
    private readonly GameObject _car;
    public string Name { get => _name; }

    private Vector2[] velPoints;
    /// <summary>
    /// The whole part of t picks the curve segment and its fraction the place within it.
    /// </summary>
    private float t;
    private float td;
    private float tmax;
    public readonly Color name_color;

    public bool finished = false;               // Is finished bool

    public FormulaCar(string name, Color name_color, GameObject obj, int pos)     // Constructor
    {
        this.name_color = name_color;
        _name = name;
        _car = obj;
        _car.GetComponent<Renderer>().material.color = name_color;
        TextMeshPro tmp = _car.GetComponent<TextMeshPro>();
        tmp.text = name;
        tmp.color = name_color;

        setColor("!body", MyColors.RandomColor());
        setColor("!helmet", MyColors.RandomColor());
        setColor("!wings", MyColors.RandomColor());


        // Setting positions
        float y_offset = 11f;
        float x_offset = 25f;
        // pos 7 gives px 2 and py 1, so x = -155 - (25*1 + 6) = -186 and y = 10 - 11*2 = -12; each
        // fifth car starts a new column 25 units further back.
        float px = pos % 5;
        float py = pos / 5;
        float ofx = px*3;
        _car.transform.position = new Vector3(-155f -(x_offset*py + ofx), 10 - y_offset * px, 0);

        // tmax is 2 here, so with td 0.1 the speed eases from 150 toward 0 over 20 updates.
        applyVelSpline(new Vector2[] {
            new Vector2(0.0f, 150.0f),
            new Vector2(100.0f, 150.0f),
            new Vector2(300.0f, 20.0f),
            new Vector2(400, 0.0f),
            new Vector2(500, 0.0f)
        }, 0.0f, 0.1f);
    }
    public void setColor(string part, Color color)
    {
        // MyColors returns alpha 0 when parsing fails, so such colours leave the part unchanged.
        if (Mathf.Approximately(color.a, 0))
            return;                                 // Invalid parameter

        var renderers = _car.GetComponentsInChildren<Renderer>();
        // Unknown part names are ignored, and each known part maps to a fixed index in the child
        // renderer array.
        switch (part)
        {
            case "!body":
                renderers[2].material.color = color;
                break;
            case "!helmet":
                renderers[4].material.color = color;
                break;
            case "!wings":
                renderers[3].material.color = color;
                break;
            default:
                return;                             // Invalid parameter
        }
    }

    public void updateVelocity()
    {
        // From the spline end on, the car keeps its x speed, but anything under 2 is snapped to 0.
        if (t >= tmax)
        {
            var v = _car.GetComponent<Rigidbody2D>().velocity.x;
            v = v < 2f ? 0f : v;
            _car.GetComponent<Rigidbody2D>().velocity = new Vector2(v, 0);
            // Logs only once, because velPoints is cleared right after.
            if (velPoints != null)
                Debug.Log("end");
            velPoints = null;
            return;
        }

        // Only the curve's y is used, as the speed; t stays under tmax, so index p3 never passes
        // the last knot.
        float vel = CtRmSpline.getSplinePoint(velPoints, t).y;
        _car.GetComponent<Rigidbody2D>().velocity = new Vector2(vel, 0);
        t += td;
    }

    public void applyVelSpline(Vector2[] points, float t, float td)   // Measure velocity every td seconds.
    {
        this.t = t;
        this.td = td;
        // Catmull-Rom needs one knot before and two after each segment, so N points give t from 0
        // up to N-3.
        this.tmax = points.Length - 3;
        this.velPoints = points;
    }

    public float getX()
    { return _car.transform.position.x; }
    public Vector2 getPos()                     // Get position
    { return _car.transform.position; }
    public BoxCollider2D getColl()
    { return _car.GetComponent<BoxCollider2D>(); }     // Get collider

}
