/*
 * Serves the plugin's bitmaps from one embedded resource set and declares the library and its
 * Grasshopper components. ImageResources builds a single ResourceManager on first use. Every
 * bitmap accessor asks that manager for an object keyed by the string xHRbfjT9wT returns for a
 * fixed argument, looks it up under ResourceCulture and casts the result to Bitmap. AmebaInfo
 * fills its read-only metadata once, in its constructor, from more such strings plus
 * LoadPluginIcon. Each remaining class derives from a NorraDex component, passes its own name and
 * "Ameba" to the base constructor, and reports a ComponentGuid parsed from another such string.
 */
namespace Ameba.Resources
{
    /// <summary>
    /// Every member that does work is static, so the class acts as a shared lookup point and
    /// instances carry no state of their own.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal class ImageResources
    {
        /// <summary>
        /// Null until the ResourceManager property is first read; after that, every bitmap lookup
        /// in this class goes through this one instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Passed to every GetObject call below; while it is null, the resource manager uses the
        /// current UI culture for the lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ImageResources()
        {
            // The constructor only runs Initialization.Initializer.Prepare and stores nothing.
            Initialization.Initializer.Prepare();
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The null check takes no lock, so concurrent first reads may each build a
                // manager; the last assignment is the one kept, and later reads return it.
                if ((Ameba.Resources.ImageResources.resourceMan == null))
                {
                    // Building the manager does not open the resource set yet; a base name missing
                    // from this assembly surfaces as MissingManifestResourceException on the first
                    // GetObject call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OZkUv9F8vsD4UY1YKr.gJfNSXJqId3uotCniG", typeof(ImageResources).Assembly);
                    Ameba.Resources.ImageResources.resourceMan = temp;
                }
                return Ameba.Resources.ImageResources.resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo ResourceCulture
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Ameba.Resources.ImageResources.resourceCulture;
            }
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The new value applies to every later bitmap lookup through this class; assigning
                // null returns those lookups to the current UI culture.
                Ameba.Resources.ImageResources.resourceCulture = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadPluginIcon()
        {
            // GetObject returns null for a key that is not in the set, and the cast then yields
            // null instead of throwing; an entry that is not a Bitmap makes the cast throw
            // InvalidCastException.
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(0), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon2()
        {
            // Follows the LoadPluginIcon pattern with argument 14; the loaders differ only in the
            // argument that selects the key string.
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(14), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon3()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(36), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon4()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(68), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon5()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(80), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon6()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(108), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon7()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(146), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon8()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(158), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon9()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(172), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon10()
        {
            // A null ResourceCulture here, as elsewhere, means the bitmap is chosen by whichever
            // UI culture the calling thread has at that moment.
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(192), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon11()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(222), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon12()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(246), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon13()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(280), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon14()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(298), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon15()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(326), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon16()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(348), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon17()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(372), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon18()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(404), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon19()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(420), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon20()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(440), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        internal static global::System.Drawing.Bitmap Solver
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // A property rather than a Load method, but it does the same lookup and cast on
                // every read instead of keeping the Bitmap.
                object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(466), Ameba.Resources.ImageResources.resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon21()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(482), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon22()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(510), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon23()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(528), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon24()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(546), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon25()
        {
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(568), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Drawing.Bitmap LoadIcon26()
        {
            // A new bitmap accessor follows this shape: its own argument to xHRbfjT9wT, plus an
            // entry under the matching key in the embedded resource set.
            object obj = Ameba.Resources.ImageResources.ResourceManager.GetObject(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(594), Ameba.Resources.ImageResources.resourceCulture);
            return ((global::System.Drawing.Bitmap)(obj));
        }
    }
}
namespace Ameba
{
	/// <summary>
	/// Grasshopper reads these overrides to describe the loaded library; each getter only returns a
	/// field fixed in the constructor.
	/// </summary>
	public class AmebaInfo : Grasshopper.Kernel.GH_AssemblyInfo
	{
		readonly string name;
		/// <summary>
		/// Loaded once at construction, so Icon returns the same Bitmap instance on every read.
		/// </summary>
		readonly System.Drawing.Bitmap icon;
		readonly string description;
		/// <summary>
		/// Grasshopper tells libraries apart by this Id, so changing the string it is parsed from
		/// changes the library's identity.
		/// </summary>
		readonly System.Guid id;
		readonly string authorName;
		readonly string authorContact;
		readonly Grasshopper.Kernel.GH_LibraryLicense license;

		public override string Name
		{
			// NoInlining stops the JIT from folding this getter into its callers; the same
			// attribute sits on every getter in this class.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return name; }
		}

		public override System.Drawing.Bitmap Icon
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return icon; }
		}

		public override string Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return description; }
		}

		public override System.Guid Id
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return id; }
		}

		public override string AuthorName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return authorName; }
		}

		public override string AuthorContact
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return authorContact; }
		}

		public override Grasshopper.Kernel.GH_LibraryLicense License
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]			
			get { return license; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public AmebaInfo()
		{
			// Prepare is called first, ahead of every string and resource lookup that follows in
			// this constructor.
			Initialization.Initializer.Prepare();
			name = NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(630);
			// Goes through ImageResources, which builds its resource manager here if nothing has
			// read it yet.
			icon = Ameba.Resources.ImageResources.LoadPluginIcon();
			description = NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(644);
			// The Guid constructor throws FormatException for a string that is not a valid Guid,
			// and constructing AmebaInfo then fails.
			id = new global::System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(728));
			authorName = NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(804);
			authorContact = NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(840);
			// The license is a constant enum value, not read from a string like the other fields.
			license = Grasshopper.Kernel.GH_LibraryLicense.trial;
		}
	}
	/// <summary>
	/// Takes all behavior from NorraDex.Load2D; it adds only the name it hands to the base
	/// constructor and its ComponentGuid override.
	/// </summary>
	public class Load2D : NorraDex.Load2D
	{
		/// <summary>
		/// Both strings go straight to the base constructor, and this class reads neither of them
		/// itself.
		/// </summary>
		public Load2D() : base("Load2D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(908));}
		}
	}

	/// <summary>
	/// Same shape as Load2D, bound to NorraDex.Domain2D, with Guid argument 1004.
	/// </summary>
	public class Domain2D : NorraDex.Domain2D
	{
		public Domain2D() : base("Domain2D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1004));}
		}
	}

	/// <summary>
	/// Grasshopper matches a component in saved definitions by its ComponentGuid, so this value
	/// must not change once files refer to it.
	/// </summary>
	public class NormalLoad2D : NorraDex.NormalLoad2D
	{
		public NormalLoad2D() : base("NormalLoad2D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1108));}
		}
	}

	/// <summary>
	/// Each wrapper needs a Guid distinct from every other loaded component; two components sharing
	/// one Guid collide under a single identity.
	/// </summary>
	public class Support2D : NorraDex.Support2D
	{
		public Support2D() : base("Support2D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1206));}
		}
	}

	/// <summary>
	/// Wraps NorraDex.TangentLoad2D; its Guid string comes from argument 1312.
	/// </summary>
	public class TangentLoad2D : NorraDex.TangentLoad2D
	{
		public TangentLoad2D() : base("TangentLoad2D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1312));}
		}
	}

	/// <summary>
	/// The 3D wrappers from here on mirror the 2D ones above, each tied to the matching NorraDex 3D
	/// class.
	/// </summary>
	public class Load3D : NorraDex.Load3D
	{
		public Load3D() : base("Load3D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1404));}
		}
	}

	/// <summary>
	/// A malformed Guid string makes this getter throw FormatException each time Grasshopper asks
	/// for the component's identity.
	/// </summary>
	public class Domain3D : NorraDex.Domain3D
	{
		public Domain3D() : base("Domain3D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1500));}
		}
	}

	public class NormalLoad3D : NorraDex.NormalLoad3D
	{
		public NormalLoad3D() : base("NormalLoad3D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1604));}
		}
	}

	/// <summary>
	/// Support3D follows Support2D with argument 1702 in place of 1206.
	/// </summary>
	public class Support3D : NorraDex.Support3D
	{
		public Support3D() : base("Support3D", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1702));}
		}
	}

	/// <summary>
	/// Wraps NorraDex.AmebaSolver under the name "AmebaSolver"; all of its work happens in the base
	/// class.
	/// </summary>
	public class AmebaSolver : NorraDex.AmebaSolver
	{
		public AmebaSolver() : base("AmebaSolver", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1778));}
		}
	}

	/// <summary>
	/// The only wrapper whose name differs from its base: it derives from NorraDex.Versions yet
	/// passes "Login" to the base constructor.
	/// </summary>
	public class Login : NorraDex.Versions
	{
		public Login() : base("Login", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1868));}
		}
	}

	/// <summary>
	/// The four domain wrappers below each pair a NorraDex domain class of the same name with their
	/// own Guid string.
	/// </summary>
	public class CurvesDomain : NorraDex.CurvesDomain
	{
		public CurvesDomain() : base("CurvesDomain", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(1972));}
		}
	}

	public class LinesDomain : NorraDex.LinesDomain
	{
		public LinesDomain() : base("LinesDomain", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2074));}
		}
	}

	public class PointsDomain : NorraDex.PointsDomain
	{
		public PointsDomain() : base("PointsDomain", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2178));}
		}
	}

	/// <summary>
	/// Arguments to xHRbfjT9wT grow from one wrapper to the next, and each wrapper uses its own
	/// argument.
	/// </summary>
	public class SurfacesDomain : NorraDex.SurfacesDomain
	{
		public SurfacesDomain() : base("SurfacesDomain", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2286));}
		}
	}

	/// <summary>
	/// Wraps NorraDex.AmebaMesh; the Guid string comes from argument 2384.
	/// </summary>
	public class AmebaMesh : NorraDex.AmebaMesh
	{
		public AmebaMesh() : base("AmebaMesh", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2384));}
		}
	}

	public class AmebaStep : NorraDex.AmebaStep
	{
		public AmebaStep() : base("AmebaStep", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2482));}
		}
	}

	/// <summary>
	/// DisplayMode, DisplayType and RenderDisplay each forward to the NorraDex class of the same
	/// name.
	/// </summary>
	public class DisplayMode : NorraDex.DisplayMode
	{
		public DisplayMode() : base("DisplayMode", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2584));}
		}
	}

	public class DisplayType : NorraDex.DisplayType
	{
		public DisplayType() : base("DisplayType", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2686));}
		}
	}

	public class RenderDisplay : NorraDex.RenderDisplay
	{
		public RenderDisplay() : base("RenderDisplay", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2792));}
		}
	}

	/// <summary>
	/// Wraps NorraDex.AmebaMaterial and adds only the name and the Guid from argument 2888.
	/// </summary>
	public class AmebaMaterial : NorraDex.AmebaMaterial
	{
		public AmebaMaterial() : base("AmebaMaterial", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2888));}
		}
	}

	public class OptParameters : NorraDex.OptParameters
	{
		public OptParameters() : base("OptParameters", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(2994));}
		}
	}

	/// <summary>
	/// Like its neighbours, this subclass overrides nothing but ComponentGuid.
	/// </summary>
	public class MultipleLoadCase : NorraDex.MultipleLoadCase
	{
		public MultipleLoadCase() : base("MultipleLoadCase", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(3106));}
		}
	}

	public class PreProcessing : NorraDex.PreProcessing
	{
		public PreProcessing() : base("PreProcessing", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(3212));}
		}
	}

	/// <summary>
	/// Wraps NorraDex.Sensitivity; the Guid is parsed again on each read from the string for
	/// argument 3314.
	/// </summary>
	public class Sensitivity : NorraDex.Sensitivity
	{
		public Sensitivity() : base("Sensitivity", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(3314));}
		}
	}

	/// <summary>
	/// Last wrapper; a new component is added as another subclass in this form, with its own
	/// NorraDex base, its own name and its own Guid string.
	/// </summary>
	public class Symmetry : NorraDex.Symmetry
	{
		public Symmetry() : base("Symmetry", "Ameba") { }

		public override System.Guid ComponentGuid
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{return new System.Guid(NMm9oxQwfewCPbG6WR.oWQmNG4VaFtwNWmpCc.xHRbfjT9wT(3410));}
		}
	}
}
