/*
 * An Image whose four corners can be moved by an offset each, so a rectangle becomes a slanted bar
 * or beam. Each vertex takes the offset of the corner on its side of the rect's centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyUI
{
    public class UISkewImage : Image
    {
        [SerializeField] private Vector3 offsetLeftBottom;
        [SerializeField] private Vector3 offsetLeftTop;
        [SerializeField] private Vector3 offsetRightBottom;
        [SerializeField] private Vector3 offsetRightTop;

        public Vector3 OffsetLeftBottom { get { return offsetLeftBottom; } set { offsetLeftBottom = value; SetVerticesDirty(); } }
        public Vector3 OffsetLeftTop { get { return offsetLeftTop; } set { offsetLeftTop = value; SetVerticesDirty(); } }
        public Vector3 OffsetRightBottom { get { return offsetRightBottom; } set { offsetRightBottom = value; SetVerticesDirty(); } }
        public Vector3 OffsetRightTop { get { return offsetRightTop; } set { offsetRightTop = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
            Vector2 center = rectTransform.rect.center;
            UIVertex vertex = new UIVertex();
            for (int i = 0; i < toFill.currentVertCount; i++)
            {
                toFill.PopulateUIVertex(ref vertex, i);
                bool left = vertex.position.x < center.x;
                bool bottom = vertex.position.y < center.y;
                vertex.position += left ? (bottom ? offsetLeftBottom : offsetLeftTop) : (bottom ? offsetRightBottom : offsetRightTop);
                toFill.SetUIVertex(vertex, i);
            }
        }
    }
}
