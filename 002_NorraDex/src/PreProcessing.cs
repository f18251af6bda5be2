/*
 * Gathers mesh location, supports, loads, a gravity vector, material values, a model name and an
 * element type from the component inputs, and writes them as keyword lines to a .ameba text file
 * in a DATA folder inside the MeshFile's path. SolveInstance reads the inputs in registration
 * order and returns on the first missing input or broken rule, so the file is created only after
 * every check passes. Loads are vetted by the names of the wires feeding the Loads input: one
 * Gravity source on its own, or any number of other sources. The incoming MeshFile object is
 * passed to the output unchanged, so a downstream component finds the same folder and model name.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    /// <summary>
    /// 前处理写入式
    /// </summary>
    public abstract class PreProcessing : NorraDex.Attribute.Ameba_Component
    {
        /// <summary>
        /// Fixes the nickname, description and "05 Solver" subcategory; derived components supply
        /// only the display name and category.
        /// </summary>
        protected PreProcessing(string name, string category)
            : base(name, "PreProcessing", "Writes the model file for the solver", category, "05 Solver") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Generic item that SolveInstance reads into a MeshFile, taking Filepath as the output
            // folder and Modelname as the file name.
            pManager.AddGenericParameter("MeshFile", "Mesh", "选择文件地址", GH_ParamAccess.item);
            // Declared with list access but read as a tree and flattened, so data from every
            // branch ends up in one list in branch order.
            pManager.AddParameter(new SupportsParameter(), "Supports", "Supports", "Supports", GH_ParamAccess.list);
            pManager.AddParameter(new LoadParameter(), "Loads", "Loads", "Loads", GH_ParamAccess.list);

            // Defaults to the zero vector, so with nothing wired the file still gets a load line.
            pManager.AddVectorParameter("Load [Recommend -9.8]", "Load [Recommend -9.8]", "选择重力方向 推荐为z轴负方向", GH_ParamAccess.item, new Vector3d());

            // Material values stay text and are copied verbatim, comma-joined, into the file; the
            // defaults 206.0, 0.3 and 7.85 apply when nothing is wired.
            pManager.AddTextParameter("Elastic Modulus", "Elastic Modulus [WARNING:Chinese character or space is prohibited]", "Elastic Modulus", GH_ParamAccess.list, "206.0");
            pManager.AddTextParameter("Poisson's Ratio", "Poisson's Ratio [WARNING:Chinese character or space is prohibited]", "Poisson's Ratio", GH_ParamAccess.list, "0.3");
            pManager.AddTextParameter("Density", "Density [WARNING:Chinese character or space is prohibited]", "Density", GH_ParamAccess.list, "7.85");

            // Written to the file only as "Model Name Input"; the file name comes from the
            // MeshFile's Modelname instead.
            pManager.AddTextParameter("Model Name [WARNING:Chinese character or space is prohibited]", "Model Name [WARNING:Chinese character or space is prohibited]", "请输入模型名称", GH_ParamAccess.item);

            pManager.AddTextParameter("Element Type", "Element Type", "请输入单元类型：FC6BRICK为6面体单元，FC4BRICK为4面体单元", GH_ParamAccess.item);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("MeshFile", "Mesh", "选择文件地址", GH_ParamAccess.item);
        }

        public static string AmebaVer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //获得文件地址 dir
            MeshFile Mesh = new MeshFile();
            string dir = null;//获取Mesh的地址filepath

            string odb = null;

            List<SupportsType> Supports = new List<SupportsType>();
            List<LoadType> Loads = new List<LoadType>();
            // Unset is overwritten by GetData, which falls back to the zero default when nothing
            // is wired.
            Vector3d Load_Gravity = Vector3d.Unset;
            List<string> Elastic_Modulus = new List<string>();
            List<string> Poissons_Ratio = new List<string>();
            List<string> Density = new List<string>();
            string Model_Name = null;
            string Element_Type = null;

            // Replaces the placeholder MeshFile with the incoming one; with no input the solve
            // stops before anything touches the disk.
            if (!DA.GetData("MeshFile", ref Mesh)) return;
            dir = Mesh.Filepath;
            odb = Mesh.Modelname;

            GH_Structure<SupportsType> GHSupports;
            if (!DA.GetDataTree("Supports", out GHSupports)) return;
            Supports = GHSupports.FlattenData();

            GH_Structure<LoadType> GHLoads;
            if (!DA.GetDataTree("Loads", out GHLoads)) { return; }
            Loads = GHLoads.FlattenData();

            //检查输入荷载 
            int num_G = 0;// 计数重力个数
            int num_L = 0;// 计数非重力个数
            // Counts the source parameters wired into the Loads input (index 2) by their Name, not
            // the load items themselves: two Gravity wires give num_G = 2 and stop the solve, and
            // one Gravity wire plus one other gives num_G = 1, num_L = 1, which also stops it.
            foreach (IGH_Param inputParam in base.Params.Input[2].Sources)
            {
                if (inputParam.Name == "Gravity")
                {
                    num_G = num_G + 1;
                }
                else
                {
                    num_L = num_L + 1;
                }
            }

            if (num_G > 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Only one GravityType can be used in this component!这里只能输入一个重力！");
                return;
            }
            if (num_G != 0 && num_L != 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot use both GravityType and other LoadTypes!请不要同时使用重力和荷载！");
                return;
            }



            if (!DA.GetData("Load [Recommend -9.8]", ref Load_Gravity)) return;


            if (!DA.GetDataList("Elastic Modulus", Elastic_Modulus)) return;

            if (!DA.GetDataList("Poisson's Ratio", Poissons_Ratio)) return;

            if (!DA.GetDataList("Density", Density)) return;

            // Index 8 is Element Type; the check counts wires, so two sources stop the solve even
            // if they carry the same value.
            if (base.Params.Input[8].Sources.Count > 1) //单元类型只简单要求输入一个即可，Sources集合是先从上游传过来的表
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "只能输入一种单元类型，目前支持：FC6BRICK为6面体单元，FC4BRICK为4面体单元");
                return;
            }
            if (!DA.GetData("Model Name [WARNING:Chinese character or space is prohibited]", ref Model_Name)) return;
            if (!DA.GetData("Element Type", ref Element_Type)) return;

            #region
            //向TXT文档写入边界条件信息
            Directory.CreateDirectory(dir + "\\DATA");
            // The writer replaces any existing file of that name, so each solve rewrites the whole
            // .ameba file; the path is joined with backslashes, giving a Windows-style layout.
            StreamWriter sw = new StreamWriter(dir + "\\DATA\\" + odb + ".ameba");

            sw.WriteLine("#Version: " + AmebaVer + "		Created by Ameba Plug-in for Grasshopper");//写入版本信息
            sw.WriteLine("*Model Name = " + odb + "		Created by Ameba Plug-in for Grasshopper");//写入模型名字

            // This line starts with #, which the closing note says is not read, so only the next
            // line carries the element type.
            sw.WriteLine("# *Element Type = xxx	Please indicate element type now. Operation of old version guarded.");//写入单元类型
            sw.WriteLine("*Element Type = " + Element_Type);//写入单元类型
            sw.WriteLine("*Model Name Input = " + Model_Name);

            sw.Flush();

            List<string> SupportsData = new List<string>();
            foreach (SupportsType a in Supports)
            {
                SupportsData.Add(a.Value);
            }
            // An empty Supports list yields "*Support Types = " followed directly by the trailing
            // tabs and the # note.
            sw.WriteLine("*Support Types = " + string.Join(",", SupportsData) + "			# Support type of Fix/Hinge/Roller(X)/(Y)/(Z)/Slide(X)/(Y)/(Z)/Surface"); //写入支座类型
            sw.Flush();

            // SupportsData is reused as a scratch list for every section, so it must be cleared
            // before each refill or earlier values would repeat.
            SupportsData.Clear();
            foreach (LoadType type in Loads)//写入其他类型荷载类型
            {
                SupportsData.Add(type.Value);
            }

            sw.WriteLine("*Load Types = " + string.Join(",", SupportsData) + "			# Support type of Fix/Hinge/Roller(X)/(Y)/(Z)/Slide(X)/(Y)/(Z)/Surface");
            // The vector is formatted through its own ToString and followed by a comma and a
            // space.
            sw.WriteLine(string.Format("*Load [m/s²] = {0}, ", Load_Gravity)); // 写入重力加速度  
            sw.Flush();

            SupportsData.Clear();
            foreach (string a in Elastic_Modulus)  // 写入Elastic_Modulus
            {
                SupportsData.Add(a);
            }
            // Entries keep input order; e.g. inputs 206.0 and 210.0 give "*Elastic Modulus =
            // 206.0,210.0".
            sw.WriteLine("*Elastic Modulus = " + string.Join(",", SupportsData) + "			# Now define non-uniform Modulus and Ratio");

            sw.Flush();

            SupportsData.Clear();
            foreach (string a in Poissons_Ratio)  // 写入Poissons Ratio
            {
                SupportsData.Add(a);
            }
            sw.WriteLine("*Poisson's Ratio = " + string.Join(",", SupportsData) + "			# Now define non-uniform Modulus and Ratio");
            sw.Flush();

            SupportsData.Clear();
            foreach (string a in Density)  // 写入Density
            {
                SupportsData.Add(a);
            }
            sw.WriteLine("*Density = " + string.Join(",", SupportsData));
            sw.Flush();

            sw.WriteLine("##Please note that these variables keep in-order with input mesh elements");//说明了上面四个变量的序号要求
            sw.WriteLine("");

            sw.WriteLine("#Element definition");//单元定义栏
            sw.WriteLine("#If you input INP file, now please check the cells below once to avoid mistake later.");

            // rowCount only fills the heading text, e.g. "#Exmaple for 10 rows:"; no rows are
            // written after it.
            int rowCount = 10;
            sw.WriteLine(string.Format("#Exmaple for {0} rows:", rowCount));

            #endregion

            sw.WriteLine("#Note: The # in front of data will not be read!");//# 在数据前面将不会被读取
            // Close releases the file handle; only after this can another solve reopen the same
            // file for writing.
            sw.Close();
            sw.Dispose();

            // Message shows under the component on the canvas once the file has been written.
            Message = "前处理成功！";

            // Outputs the received MeshFile unchanged, so downstream components read the same
            // Filepath and Modelname.
            DA.SetData(0, Mesh);

        }
        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SolverIcons.IconResources.GetPreProcessingBitmap();
            }
        }

        public override Bitmap Icon_64x64
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SolverIcons.IconResources.GetPreProcessingBitmap64();
            }
        }

        /// <summary>
        /// Both languages point at the same help page.
        /// </summary>
        protected override string HelpPath_zh => @"NorraDex.PreProcessing.html";

        protected override string HelpPath_en => @"NorraDex.PreProcessing.html";
    }
}
