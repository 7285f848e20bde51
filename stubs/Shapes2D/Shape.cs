// Stand-in for Shapes2D (2D shape drawing asset), written for this port: the Shape component holds its
// settings (fill colour) and draws nothing.
using System;
using UnityEngine;

namespace Shapes2D
{
    [Serializable]
    public class ShapeSettings
    {
        public Color fillColor = Color.white;
    }

    public class Shape : MonoBehaviour
    {
        public ShapeSettings settings = new ShapeSettings();
    }
}
