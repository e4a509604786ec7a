namespace Graphics
{
    /// <summary>
    /// The canvas rectangle in world units, handed to the systems drawn over it.
    /// </summary>
    public class CanvasInfo
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public CanvasInfo()
        {
        }
    }
}
