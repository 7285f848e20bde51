/*
 * Shop entry pairing a ball skin type with prop data; GetPropItemType always reports Ball.
 */
using UnityEngine;

public class BallInfo : PropItem
{
    public BallType Type { get; set; }

    public PropItemType GetPropItemType()
    {
        return PropItemType.Ball;
    }
}
