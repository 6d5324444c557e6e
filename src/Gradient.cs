/*
 * Recolors a UI graphic's mesh with a vertical blend from bottomColor to topColor. ModifyMesh
 * pulls the vertex stream out of the VertexHelper, ApplyGradient finds the lowest and highest
 * vertex and blends each vertex's color by its height within that range, and the edited stream is
 * written back. Start caches the Graphic whose color decides which vertices get blended.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    public Color topColor = Color.white;
    [SerializeField]
    public Color bottomColor = Color.white;
    [SerializeField, Range(-1, 1)]
    private float colorScale;


    private Graphic targetGraphic;

    protected override void Start()
    {
        targetGraphic = this.GetComponent<Graphic>();
    }

    public override void ModifyMesh(VertexHelper vh)
    {

        if (!this.IsActive())
        {
            return;
        }
                 
        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);
        ApplyGradient(vertexList);
        vh.Clear();
        // GetUIVertexStream returns a triangle list with three vertices per triangle, so the
        // edited list goes back through AddUIVertexTriangleStream after Clear.
        vh.AddUIVertexTriangleStream(vertexList);
    }  

    private void ApplyGradient(List<UIVertex> vertexList)
    {
        if (!this.IsActive() || vertexList == null || vertexList.Count == 0)
        {
            return;
        }
       
        float bottomY=vertexList[0].position.y;
        float topY=vertexList[0].position.y;
        
        for(int i=0;i<vertexList.Count;i++)
        {
            UIVertex vertexTemp=vertexList[i];
            topY=Mathf.Max(topY,vertexTemp.position.y);
            bottomY=Mathf.Min(bottomY,vertexTemp.position.y);
        }
        
        float height=topY-bottomY;
        

        for(int i=0;i<vertexList.Count;i++)
        {
            UIVertex vertexTemp=vertexList[i];
            // Only vertices that still carry the graphic's own color are blended; any other vertex
            // keeps its color. targetGraphic comes from Start.
            if(vertexTemp.color!=targetGraphic.color)
            {
                continue;
            }
            // Example: bottomY 0, topY 100 and a vertex at y 25 give t = 0.25, so the vertex color
            // sits a quarter of the way from bottomColor to topColor.
            vertexTemp.color =Color.Lerp(bottomColor, topColor, (vertexTemp.position.y - bottomY) / height);
            vertexList[i]=vertexTemp;
        }
    }
}
