using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;



namespace NorraDex
{
  /// <summary>
  /// Holds surfaces picked in Rhino, with no inputs and one list output; the picks are saved with
  /// the definition under a "Solution" chunk.
  /// </summary>
  public abstract class SurfacesDomain : Attribute.Ameba_Component
  {
    protected SurfacesDomain(string name, string category)
      : base(name, "Surfaces", "Surfaces picked in Rhino", category, "02 Domain")
    {
      surfaces = new GH_Structure<GH_Surface>();
      helpPathZh = "NorraDex.SurfacesDomain.html";
      helpPathEn = "NorraDex.SurfacesDomain.html";
    }

    #region Members
    /// <summary>
    /// Gets the hierarchical data structure as list of Surfaces.
    /// </summary>
    GH_Structure<GH_Surface> surfaces;
    /// <summary>
    /// The help link path in Chinese
    /// </summary>
    readonly string helpPathZh;
    /// <summary>
    /// The help link path in English
    /// </summary>
    readonly string helpPathEn;
    #endregion

    #region IO
    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
    {
      
    }
    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Surface", "Surface", "Output Surface", GH_ParamAccess.list);
    }
    #endregion

    #region Serialization
    /// <summary>
    /// This function is called automatically by Grasshopper to allow data serialization. 
    /// It serializes the variables you need. 
    /// You should always call the base class function.
    /// Although this function is not pure virtual, 
    /// you generally need to write code here.
    /// </summary>
    /// <param name="writer">Writer object that can serialize data.</param>
    /// <returns></returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // With nothing picked, no chunk is written, and Read then leaves the list empty.
      if (surfaces.DataCount > 0)
      {
        // Removes every existing "Solution" chunk before adding one, so the file never holds two
        // copies; the loop ends when RemoveChunk reports nothing left.
        while (writer.RemoveChunk("Solution")) { }
        var chunk = writer.CreateChunk("Solution");
        surfaces.Write(chunk);
      }

      return base.Write(writer);
    }

    /// <summary>
    /// This function is called automatically by Grasshopper to allow data 
    /// de-serialization. It deserializes the internal variables you need.
    /// You should always call the base class function.
    /// </summary>
    /// <param name="reader">Reader object that can de-serialize data.</param>
    /// <returns></returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Cleared before reading, so a file without a "Solution" chunk does not keep surfaces picked
      // earlier.
      surfaces.Clear();
      var chunk = reader.FindChunk("Solution");
      if (chunk != null)
      {
        surfaces.Read(chunk);
      }

      return base.Read(reader);
    }
    #endregion

    #region Methods
    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA"> The DA object is used to retrieve from inputs and store in outputs.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // With no surfaces, the component warns and sets no data, so the output stays empty.
      if (surfaces.DataCount == 0) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Double-click Me to Select Surface!"); return; }

      // Index 0 is the only output, registered as a list of surfaces.
      DA.SetDataList(0, surfaces);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the component's exposure level in the ribbon. Override this to change the exposure.
    /// </summary>
    public override GH_Exposure Exposure
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return GH_Exposure.tertiary; }
    }

    /// <summary>
    /// Gets the component's icon.
    /// </summary>
    protected override Bitmap Icon
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return SolverIcons.IconResources.SurfacesDomain; }
    }

    /// <summary>
    /// Gets the component's icon.
    /// </summary>
    public override Bitmap Icon_64x64
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return SolverIcons.IconResources.GetSurfacesDomainBitmap64(); }
    }
    #endregion

    #region AdditionalMenu
    /// <summary>
    /// Additional menu entries that will be added to the canvas context menu when the component is right-clicked.
    /// Use this to add additional clicky features to your components.
    /// </summary>
    /// <param name="menu">Menu object, this will be a WinForms menu of type GH_Menu.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      // This does the same as double-clicking the component.
      GH_DocumentObject.Menu_AppendItem(menu, "Select Surface", Click_SelectSurface).ToolTipText = "Double-click canvas is also acceptable";
    }
    #endregion

    #region SelectSurface
    /// <summary>
    /// The method for picking surface, it could also be triggered by Double-click
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SelectSurface()
    {
      // The editor is hidden so the user can pick in the Rhino viewport, and it is shown again
      // even when nothing was picked.
      Grasshopper.Instances.DocumentEditor.Hide();
      this.RecordUndoEvent("Select Surface");
      // A fresh structure replaces the previous picks before the prompt, so a pick that returns
      // nothing leaves the component with no surfaces.
      surfaces = new GH_Structure<GH_Surface>();
      // Passing true lets the user finish without picking anything, so obj_refs may come back null
      // and the list stays empty.
      Rhino.Input.RhinoGet.GetMultipleObjects("Select Surface", true, Rhino.DocObjects.ObjectType.Surface, out Rhino.DocObjects.ObjRef[] obj_refs);
      if (obj_refs != null)
      {
        foreach (var objRef in obj_refs)
        {
          // Copies only the picked face's underlying surface, untrimmed, so the stored value does
          // not follow later edits to the Rhino object.
          GH_Surface surface = new GH_Surface(new Rhino.DocObjects.ObjRef(objRef.ObjectId).Brep().Faces[objRef.Face().FaceIndex].DuplicateSurface());
          // Every surface goes into the single branch {0}, in the order the user picked them.
          this.surfaces.Append(surface, new GH_Path(0));
        }
      }
      // Forces a new solution so the output and the warning reflect the new picks at once.
      ExpireSolution(true);
      Grasshopper.Instances.DocumentEditor.Show();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Click_SelectSurface(object sender, EventArgs e)
    {
      SelectSurface();
    }
    #endregion

    #region Helper
    /// <summary>
    /// Define the help link path. 
    /// Sorry, Only support Chinese and English now.
    /// </summary>
    protected override string HelpPath_zh
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return helpPathZh; }
    }
    protected override string HelpPath_en
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return helpPathEn; }
    }
    #endregion

    #region Attributes
    /// <summary>
    /// Creates the custom attributes of this component.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void CreateAttributes()
    {
      m_attributes = new SurfacesDomainAttributes(this);
    }
    /// <summary>
    /// The class that defines the attibute
    /// </summary>
    private class SurfacesDomainAttributes : Attribute.Ameba_ComponentAttributes
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public SurfacesDomainAttributes(SurfacesDomain owner) : base(owner)
      {
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDoubleClick(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
      {
        // Only double-clicks inside the component's own bounds start a pick, and the base handler
        // always runs afterwards.
        if (this.Bounds.Contains(e.CanvasLocation))
        {
          (Owner as SurfacesDomain).SelectSurface();
        }

        return base.RespondToMouseDoubleClick(sender, e);
      }
    }
    #endregion
  }
}
