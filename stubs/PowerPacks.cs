// Stand-in for Microsoft.VisualBasic.PowerPacks (Visual Basic's line and shape controls), which
// is not to be had here: the members the wizard's designer sets, and a container that draws its
// lines.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
  public class ShapeContainer : UserControl
  {
    public ShapeContainer()
    {
      Shapes = new ShapeCollection(this);
    }

    public ShapeCollection Shapes { get; }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      foreach (var shape in Shapes)
        shape.Draw(e.Graphics);
    }
  }

  public class ShapeCollection : List<Shape>
  {
    readonly ShapeContainer _Container;

    internal ShapeCollection(ShapeContainer container)
    {
      _Container = container;
    }

    public new void AddRange(IEnumerable<Shape> shapes)
    {
      base.AddRange(shapes);
      _Container.Invalidate();
    }
  }

  public abstract class Shape
  {
    public AnchorStyles Anchor { get; set; }
    public Color BorderColor { get; set; } = SystemColors.WindowText;
    public string Name { get; set; }

    internal abstract void Draw(Graphics graphics);
  }

  public class LineShape : Shape
  {
    public int X1 { get; set; }
    public int X2 { get; set; }
    public int Y1 { get; set; }
    public int Y2 { get; set; }

    internal override void Draw(Graphics graphics)
    {
      using (var pen = new Pen(BorderColor))
        graphics.DrawLine(pen, X1, Y1, X2, Y2);
    }
  }
}
