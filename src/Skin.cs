/*
 * Seven colours of one look: two backgrounds, floor, ball, two ring colours and walls.
 */
using UnityEngine;

[System.Serializable]
public class Skin
{
    public Color colBG1;
    public Color colBG2;
    public Color colFloor;
    public Color colBall;
    public Color colObj1;
    public Color colObj2;
    public Color colWall;
}
