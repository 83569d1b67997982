/*
 * Wraps an ActiveX video capture control in a Windows Forms AxHost so .NET code can drive it like
 * an ordinary control. AxHost creates the COM object from the class ID given to the base
 * constructor, then calls AttachInterfaces, which stores the object's dispatch interface in ocx.
 * Until then, and for good if that step fails, every forwarding member throws
 * InvalidActiveXStateException. Each property and method checks ocx and passes the call straight
 * through; only colors and the picture snapshot are converted into .NET types. Events run the
 * other way: CreateSink connects an AxVideoCapEventMulticaster to the control's _DVideoCapEvents
 * connection point, the internal Raise methods invoke the delegate fields, and DetachSink breaks
 * the link.
 */
namespace AxVIDEOCAPLib {
    /// <summary>
    /// DefaultEvent("Capturing") makes the Windows Forms designer choose the Capturing event when a
    /// handler is added by double-clicking the control. The ClsidAttribute carries the same class
    /// ID string that the constructor passes to AxHost, so the two must be changed together.
    /// </summary>
    [System.ComponentModel.DefaultEvent("Capturing")]
    [System.ComponentModel.DesignTimeVisible(true)]
    [System.Windows.Forms.AxHost.ClsidAttribute("{aa408ecc-e50b-401f-8036-021e81b9e5a1}")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AxVideoCap : System.Windows.Forms.AxHost {
        /// <summary>
        /// Dispatch interface of the hosted control. Only AttachInterfaces sets it, and it stays
        /// null if the control was never created or the cast there failed. Every public property
        /// and method tests it before touching the control.
        /// </summary>
        private VIDEOCAPLib._DVideoCap ocx;
        /// <summary>
        /// Sink object registered with the control's connection point in CreateSink. It is built
        /// with a reference to this wrapper, and this field keeps it reachable for as long as the
        /// connection exists.
        /// </summary>
        private AxVideoCapEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection point link made in CreateSink and ended by DetachSink through Disconnect. If
        /// CreateSink threw before assigning it, it is still null, and DetachSink's call then lands
        /// in that method's empty catch.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Passing the class ID to the base constructor is what lets AxHost create the COM object
        /// later. Nothing is created here, so ocx is still null when the constructor returns, and
        /// any member used at this point throws.
        /// </summary>
        public AxVideoCap() : 
                base("aa408ecc-e50b-401f-8036-021e81b9e5a1") {
            // Registers AboutBox as the handler AxHost uses for its About command. Because
            // AboutBox checks ocx, using that command before the control exists throws
            // InvalidActiveXStateException instead of showing anything.
            this.SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(this.AboutBox));
        }
        
        /// <summary>
        /// DispId ties each member to the dispatch ID of the matching COM member; the properties in
        /// this class run 1 to 52 in declaration order. Hidden serialization stops the designer
        /// from writing the value into generated form code, so it has to be set in code once the
        /// control exists.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual short Device {
            // Every getter follows this shape. While ocx is null it throws
            // InvalidActiveXStateException of kind PropertyGet, naming the property. Otherwise it
            // returns the control's current value; the wrapper keeps no field for it, so each read
            // is a fresh COM call.
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Device", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Device;
            }
            // Every setter uses kind PropertySet and passes the value on unchecked. No range, sign
            // or null test happens in this wrapper, so whatever rules apply are enforced by the
            // control alone.
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Device", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Device = value;
            }
        }
        
        /// <summary>
        /// Same forwarding pattern as Device. The short is exchanged as is with the control; the
        /// wrapper attaches no meaning to particular numbers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short VideoFormat {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Read straight from the control on each access, so two reads can differ if the
                // control changes the value between them.
                return this.ocx.VideoFormat;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoFormat = value;
            }
        }
        
        /// <summary>
        /// Browsable(false) hides this object-typed property from the property grid as well as from
        /// designer serialization, so it can be reached only from code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual VIDEOCAPLib.Devices Devices {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Devices", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returns whatever VIDEOCAPLib.Devices object the control hands back; this wrapper
                // keeps no reference to it afterwards.
                return this.ocx.Devices;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Devices", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Assigning passes the caller's object to the control unchanged; a null is not
                // intercepted here and goes on to the COM call.
                this.ocx.Devices = value;
            }
        }
        
        /// <summary>
        /// Another collection-typed member hidden from the grid and from serialization. Its value
        /// comes from the control on each get.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual VIDEOCAPLib.VideoFormats VideoFormats {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoFormats", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The ocx check must come first: reading ocx.VideoFormats while ocx is null would
                // raise a NullReferenceException instead of the descriptive AxHost exception.
                return this.ocx.VideoFormats;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoFormats", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoFormats = value;
            }
        }
        
        /// <summary>
        /// Hidden from the grid like the other VIDEOCAPLib object properties. The wrapper forwards
        /// both get and set without inspecting the object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual VIDEOCAPLib.VideoCompressors VideoCompressors {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoCompressors", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Each read asks the control again; nothing is cached in the wrapper.
                return this.ocx.VideoCompressors;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoCompressors", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoCompressors = value;
            }
        }
        
        /// <summary>
        /// Boolean switch forwarded to the control. It is not Browsable(false), so it still shows
        /// in the property grid, but Hidden serialization means a value typed there is not saved
        /// into form code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool CaptureMode {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The value reflects the control's state at the moment of the call.
                return this.ocx.CaptureMode;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CaptureMode = value;
            }
        }
        
        /// <summary>
        /// The file name string is forwarded with no check for null, length or characters; the
        /// control decides what happens with any value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual string CaptureFileName {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureFileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returns the control's string as marshalled back through COM.
                return this.ocx.CaptureFileName;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureFileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CaptureFileName = value;
            }
        }
        
        /// <summary>
        /// Brightness is the first of a run of image and camera settings, ending with CtlFocus.
        /// Each has its own VIDEOCAPLib type and is hidden from both grid and serialization. All
        /// follow the same check-then-forward shape.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Brightness Brightness {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Brightness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returns the control's Brightness object; any further settings on it are made
                // through that object, not through this wrapper.
                return this.ocx.Brightness;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Brightness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Brightness = value;
            }
        }
        
        /// <summary>
        /// Same pattern as Brightness, with DispId 10 following it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Contrast Contrast {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Contrast", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Forwarded read. The exception raised when ocx is null names this property as
                // "Contrast", so the message matches the member used.
                return this.ocx.Contrast;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Contrast", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Contrast = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other VIDEOCAPLib setting objects.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Hue Hue {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Hue", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Each access crosses into COM; callers reading it repeatedly in a loop pay that
                // cost every time.
                return this.ocx.Hue;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Hue", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Hue = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 11.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Saturation Saturation {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Saturation", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Read from the control with no conversion.
                return this.ocx.Saturation;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Saturation", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Saturation = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 12.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual VIDEOCAPLib.Sharpness Sharpness {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Sharpness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returns the control's object unchanged.
                return this.ocx.Sharpness;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Sharpness", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Sharpness = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 13.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Gamma Gamma {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Gamma", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // No conversion or caching; the object comes from the control each time.
                return this.ocx.Gamma;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Gamma", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Gamma = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 14.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.ComponentModel.BrowsableAttribute(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual VIDEOCAPLib.ColorEnable ColorEnable {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ColorEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // The name passed to the exception is "ColorEnable", matching the property.
                return this.ocx.ColorEnable;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ColorEnable", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ColorEnable = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 15.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.WhiteBalance WhiteBalance {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WhiteBalance", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.WhiteBalance;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WhiteBalance", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.WhiteBalance = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 16.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.BacklightCompensation BacklightCompensation {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BacklightCompensation", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.BacklightCompensation;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BacklightCompensation", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BacklightCompensation = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 17.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Gain Gain {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Gain", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Gain;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Gain", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Gain = value;
            }
        }
        
        /// <summary>
        /// Pan, Tilt and Roll are forwarded identically, each with its own VIDEOCAPLib type and
        /// consecutive DispIds 18 to 20.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Pan Pan {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Pan", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Pan;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Pan", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Pan = value;
            }
        }
        
        /// <summary>
        /// Forwarded like Pan.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Tilt Tilt {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Tilt", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Tilt;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Tilt", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Tilt = value;
            }
        }
        
        /// <summary>
        /// Forwarded like Pan.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Roll Roll {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Roll", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Roll;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Roll", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Roll = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 21.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Zoom Zoom {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Zoom", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Zoom;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Zoom", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Zoom = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 22.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Exposure Exposure {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Exposure", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Exposure;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Exposure", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Exposure = value;
            }
        }
        
        /// <summary>
        /// Forwarded like the other setting objects; DispId 23.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Iris Iris {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Iris", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Iris;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Iris", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Iris = value;
            }
        }
        
        /// <summary>
        /// Exposed as CtlFocus while forwarding to the control's Focus member; a property named
        /// Focus here would clash with the inherited Control.Focus() method. The exception messages
        /// use the wrapper name CtlFocus.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.Focus CtlFocus {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlFocus", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Reads ocx.Focus, not a member called CtlFocus, so renaming either side must keep
                // this mapping.
                return this.ocx.Focus;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtlFocus", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Writes ocx.Focus; the name differs from the wrapper's, but the value passes
                // through unchanged.
                this.ocx.Focus = value;
            }
        }
        
        /// <summary>
        /// Audio counterpart of Devices: an object-typed property hidden from grid and
        /// serialization and forwarded unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.AudioDevices AudioDevices {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioDevices", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioDevices;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioDevices", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioDevices = value;
            }
        }
        
        /// <summary>
        /// Short value forwarded in both directions; no link to AudioDevices is checked here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short AudioDevice {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioDevice;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioDevice = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is; visible in the grid but not serialized.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool CaptureAudio {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureAudio", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.CaptureAudio;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureAudio", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CaptureAudio = value;
            }
        }
        
        /// <summary>
        /// Short forwarded as is; the wrapper does not compare it against the VideoCompressors
        /// collection.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short VideoCompressor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.VideoCompressor;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoCompressor = value;
            }
        }
        
        /// <summary>
        /// Short forwarded as is; no check against AudioCompressors here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short AudioCompressor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioCompressor;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioCompressor = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is. Any interplay with VideoCompressor is handled by the control,
        /// not here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool UseVideoCompressor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UseVideoCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.UseVideoCompressor;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UseVideoCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.UseVideoCompressor = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is, mirroring UseVideoCompressor for audio.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool UseAudioCompressor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UseAudioCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.UseAudioCompressor;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UseAudioCompressor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.UseAudioCompressor = value;
            }
        }
        
        /// <summary>
        /// Collection-typed property hidden from grid and serialization, forwarded unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.AudioCompressors AudioCompressors {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioCompressors", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioCompressors;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioCompressors", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioCompressors = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is; visible in the grid but not saved by the designer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShowPreview {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowPreview", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.ShowPreview;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowPreview", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowPreview = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool CaptureVideo {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureVideo", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.CaptureVideo;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureVideo", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CaptureVideo = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is, despite the name suggesting a ratio value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool AspectRatio {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AspectRatio", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AspectRatio;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AspectRatio", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AspectRatio = value;
            }
        }
        
        /// <summary>
        /// ComAliasName("System.UInt32") marks the COM side of this property as an unsigned 32-bit
        /// OLE color. The getter and setter convert between that number and System.Drawing.Color.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.ComAliasNameAttribute("System.UInt32")]
        public virtual System.Drawing.Color BackgroundColor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BackgroundColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // GetColorFromOleColor unpacks the OLE color with red in the low byte. For
                // example, 0x000080FF comes back as red 255, green 128, blue 0.
                return System.Windows.Forms.AxHost.GetColorFromOleColor(this.ocx.BackgroundColor);
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BackgroundColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // GetOleColorFromColor packs the Color back in blue-green-red order and drops
                // alpha. Red 255, green 128, blue 0 becomes 0x000080FF; a system color becomes a
                // system-color OLE value, not its current RGB.
                this.ocx.BackgroundColor = System.Windows.Forms.AxHost.GetOleColorFromColor(value);
            }
        }
        
        /// <summary>
        /// Collection-typed property hidden from grid and serialization, forwarded unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.TVChannels TVChannels {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TVChannels", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.TVChannels;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TVChannels", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TVChannels = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged. The wrapper attaches no meaning to particular numbers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short CountryCode {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CountryCode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.CountryCode;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CountryCode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CountryCode = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged; it is not checked against TVChannels here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short Channel {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Channel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.Channel;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Channel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Channel = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool TVMute {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TVMute", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.TVMute;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TVMute", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.TVMute = value;
            }
        }
        
        /// <summary>
        /// Collection-typed property hidden from grid and serialization, forwarded unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.VideoInputs VideoInputs {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoInputs", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.VideoInputs;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoInputs", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoInputs = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged; it is not checked against VideoInputs here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short VideoInput {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoInput", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.VideoInput;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoInput", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoInput = value;
            }
        }
        
        /// <summary>
        /// Collection-typed property hidden from grid and serialization, forwarded unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.WMVProfiles WMVProfiles {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVProfiles", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.WMVProfiles;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVProfiles", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.WMVProfiles = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged; it is not checked against WMVProfiles here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short WMVProfile {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVProfile", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.WMVProfile;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVProfile", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.WMVProfile = value;
            }
        }
        
        /// <summary>
        /// Boolean forwarded as is.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool OutputWMV {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OutputWMV", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.OutputWMV;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OutputWMV", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.OutputWMV = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged. The wrapper does not translate it into any enumeration.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        public virtual short VideoStandard {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoStandard", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.VideoStandard;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoStandard", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoStandard = value;
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged; zero or negative values are not filtered here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short FrameRate {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FrameRate", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.FrameRate;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FrameRate", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FrameRate = value;
            }
        }
        
        /// <summary>
        /// String forwarded unchanged, with no null or format check in the wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual string WMVCustomFileName {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVCustomFileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.WMVCustomFileName;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WMVCustomFileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.WMVCustomFileName = value;
            }
        }
        
        /// <summary>
        /// Hidden serialization keeps this string out of designer-generated code, so it has to be
        /// assigned from code after the control is created. Like every member, it throws if ocx is
        /// still null.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        public virtual string LicenseKey {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LicenseKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.LicenseKey;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LicenseKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Passed to the control unchanged; the wrapper stores no copy.
                this.ocx.LicenseKey = value;
            }
        }
        
        /// <summary>
        /// Second color property, converted exactly like BackgroundColor through the same AxHost
        /// helpers. It is separate from the inherited BackColor of the host control.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [System.Runtime.InteropServices.ComAliasNameAttribute("System.UInt32")]
        public virtual System.Drawing.Color ControlBackColor {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ControlBackColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Same OLE-to-Color unpacking as BackgroundColor.
                return System.Windows.Forms.AxHost.GetColorFromOleColor(this.ocx.ControlBackColor);
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ControlBackColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                // Same Color-to-OLE packing as BackgroundColor, alpha dropped.
                this.ocx.ControlBackColor = System.Windows.Forms.AxHost.GetOleColorFromColor(value);
            }
        }
        
        /// <summary>
        /// Short forwarded unchanged; it is not checked against AudioInputPins here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual short AudioInputPin {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioInputPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioInputPin;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioInputPin", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioInputPin = value;
            }
        }
        
        /// <summary>
        /// Last dispatch-mapped property, DispId 52. It is a collection-typed member hidden from
        /// grid and serialization.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.BrowsableAttribute(false)]
        public virtual VIDEOCAPLib.AudioInputPins AudioInputPins {
            get {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioInputPins", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Returned straight from the control.
                return this.ocx.AudioInputPins;
            }
            set {
                if ((this.ocx == null)) {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioInputPins", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AudioInputPins = value;
            }
        }
        
        /// <summary>
        /// Delegate list behind ClickEvent. It is null while no handler is attached, and
        /// RaiseOnClickEvent tests for that.
        /// </summary>
        private System.EventHandler clickEventHandler;
        
        /// <summary>
        /// Named ClickEvent so it does not hide the inherited Control.Click event. Handlers
        /// attached here run only when RaiseOnClickEvent is called.
        /// </summary>
        public event System.EventHandler ClickEvent {
            // Synchronized on an instance accessor locks this wrapper while it runs, so concurrent
            // add and remove calls cannot lose a handler in the read-combine-write step.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Delegate.Combine with a null field just returns value, so the first subscription
                // needs no special case. Adding the same handler twice makes it run twice per
                // event.
                this.clickEventHandler = ((System.EventHandler)(System.Delegate.Combine(this.clickEventHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Delegate.Remove takes out the last matching occurrence. Removing the only
                // handler sets the field back to null, and removing one never added leaves it
                // unchanged.
                this.clickEventHandler = ((System.EventHandler)(System.Delegate.Remove(this.clickEventHandler, value)));
            }
        }
        
        /// <summary>
        /// Delegate list behind MouseMoveEvent, typed with the control's own mouse-move handler
        /// delegate; null when nobody is subscribed.
        /// </summary>
        private _DVideoCapEvents_MouseMoveEventHandler mouseMoveEventHandler;
        
        /// <summary>
        /// Named MouseMoveEvent so it does not hide the inherited Control.MouseMove event. The two
        /// are separate, and this one fires only through RaiseOnMouseMoveEvent.
        /// </summary>
        public event _DVideoCapEvents_MouseMoveEventHandler MouseMoveEvent {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Same Combine rule as ClickEvent: the first add replaces null, and duplicates
                // stack.
                this.mouseMoveEventHandler = ((_DVideoCapEvents_MouseMoveEventHandler)(System.Delegate.Combine(this.mouseMoveEventHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Same Remove rule as ClickEvent: the last copy goes first, and the field becomes
                // null when empty.
                this.mouseMoveEventHandler = ((_DVideoCapEvents_MouseMoveEventHandler)(System.Delegate.Remove(this.mouseMoveEventHandler, value)));
            }
        }
        
        /// <summary>
        /// Delegate list behind DblClick; null when nobody is subscribed.
        /// </summary>
        private System.EventHandler dblClickHandler;
        
        /// <summary>
        /// Separate from the inherited Control.DoubleClick event; only RaiseOnDblClick invokes
        /// these handlers.
        /// </summary>
        public event System.EventHandler DblClick {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Synchronized add, as for the other events.
                this.dblClickHandler = ((System.EventHandler)(System.Delegate.Combine(this.dblClickHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Synchronized remove, as for the other events.
                this.dblClickHandler = ((System.EventHandler)(System.Delegate.Remove(this.dblClickHandler, value)));
            }
        }
        
        /// <summary>
        /// Delegate list behind Capturing, the class's default event; null when nobody is
        /// subscribed.
        /// </summary>
        private _DVideoCapEvents_CapturingEventHandler capturingHandler;
        
        /// <summary>
        /// Event args come through the control's own _DVideoCapEvents_CapturingEvent type, passed
        /// on by RaiseOnCapturing unchanged.
        /// </summary>
        public event _DVideoCapEvents_CapturingEventHandler Capturing {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Synchronized add, as for the other events.
                this.capturingHandler = ((_DVideoCapEvents_CapturingEventHandler)(System.Delegate.Combine(this.capturingHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Synchronized remove, as for the other events.
                this.capturingHandler = ((_DVideoCapEvents_CapturingEventHandler)(System.Delegate.Remove(this.capturingHandler, value)));
            }
        }
        
        /// <summary>
        /// Methods use exception kind MethodInvoke. The short returned by the control's Start is
        /// handed back as is; the wrapper neither interprets it nor throws on any particular value.
        /// </summary>
        public virtual short Start() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Start", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            short retVal = this.ocx.Start();
            return retVal;
        }
        
        /// <summary>
        /// Forwards Stop. No capture state is tracked in the wrapper, so calling it when nothing is
        /// running still reaches the control.
        /// </summary>
        public virtual void Stop() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Stop", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Stop();
        }
        
        /// <summary>
        /// The file name goes to the control unchecked, and its boolean result is returned
        /// unchanged for the caller to test.
        /// </summary>
        public virtual bool SnapShot(string strFileName) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SnapShot", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SnapShot(strFileName);
            return retVal;
        }
        
        /// <summary>
        /// Asks the control to show its video capture property page and returns the control's
        /// boolean result. The wrapper adds no owner window or modality handling.
        /// </summary>
        public virtual bool ShowVideoCapturePropertyPage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowVideoCapturePropertyPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.ShowVideoCapturePropertyPage();
            return retVal;
        }
        
        /// <summary>
        /// Forwards the channel scan and returns the control's boolean result. The call returns
        /// only when the COM method returns.
        /// </summary>
        public virtual bool ScanTVChannels() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScanTVChannels", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.ScanTVChannels();
            return retVal;
        }
        
        /// <summary>
        /// Audio counterpart of ShowVideoCapturePropertyPage, with the same forwarding and boolean
        /// result.
        /// </summary>
        public virtual bool ShowAudioCapturePropertyPage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowAudioCapturePropertyPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.ShowAudioCapturePropertyPage();
            return retVal;
        }
        
        /// <summary>
        /// Forwards the crossbar property page request and returns the control's boolean result.
        /// </summary>
        public virtual bool ShowCrossbarPropertyPage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowCrossbarPropertyPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.ShowCrossbarPropertyPage();
            return retVal;
        }
        
        /// <summary>
        /// Forwards the video format property page request and returns the control's boolean
        /// result.
        /// </summary>
        public virtual bool ShowVideoFormatPropertyPage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ShowVideoFormatPropertyPage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.ShowVideoFormatPropertyPage();
            return retVal;
        }
        
        /// <summary>
        /// The quality value is passed through with no clamping. Any range limit, and the result
        /// for values outside it, is up to the control.
        /// </summary>
        public virtual bool SnapShotJPEG(string strFileName, short iJPEGQuality) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SnapShotJPEG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool retVal = this.ocx.SnapShotJPEG(strFileName, iJPEGQuality);
            return retVal;
        }
        
        /// <summary>
        /// Forwards Pause. No paused flag is kept here, so Pause and Resume can be called in any
        /// order and each reaches the control.
        /// </summary>
        public virtual void Pause() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Pause", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Pause();
        }
        
        /// <summary>
        /// The control returns an OLE picture; GetPictureFromIPicture wraps it as a
        /// System.Drawing.Image, so callers get a .NET image rather than a COM object.
        /// </summary>
        public virtual System.Drawing.Image SnapShot2Picture() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SnapShot2Picture", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            stdole.StdPicture retVal = this.ocx.SnapShot2Picture();
            // The cast to Image relies on GetPictureFromIPicture's result type. The returned Image
            // is the caller's to dispose.
            return ((System.Drawing.Image)(System.Windows.Forms.AxHost.GetPictureFromIPicture(((object)(retVal)))));
        }
        
        /// <summary>
        /// The bitmap handle comes back as a plain int. The wrapper neither wraps it in a GDI+
        /// object nor releases it.
        /// </summary>
        public virtual int SnapShot2HBITMAP() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SnapShot2HBITMAP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SnapShot2HBITMAP();
            return retVal;
        }
        
        /// <summary>
        /// Forwards Resume with no check that Pause was called first.
        /// </summary>
        public virtual void Resume() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Resume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Resume();
        }
        
        /// <summary>
        /// Passes the two shorts to the control's own resize method. The AxHost's Size property is
        /// not changed here, so the host and the control's content can end up with different sizes.
        /// </summary>
        public virtual void ResizeControl(short iwidth, short iheight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeControl", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ResizeControl(iwidth, iheight);
        }
        
        /// <summary>
        /// Forwards RefreshDevice. Objects read earlier from collection properties are not
        /// refreshed by the wrapper.
        /// </summary>
        public virtual void RefreshDevice() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RefreshDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RefreshDevice();
        }
        
        /// <summary>
        /// Target of the About delegate registered in the constructor, and callable directly. Like
        /// every method, it needs ocx to be set.
        /// </summary>
        public virtual void AboutBox() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }
        
        /// <summary>
        /// AxHost calls this to hook up events after the control is created. The multicaster is
        /// built first because the ConnectionPointCookie constructor registers it with the
        /// control's _DVideoCapEvents connection point. Any failure, including a null ocx, is
        /// swallowed: the events then never fire, and cookie stays null.
        /// </summary>
        protected override void CreateSink() {
            try {
                this.eventMulticaster = new AxVideoCapEventMulticaster(this);
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(VIDEOCAPLib._DVideoCapEvents));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// AxHost calls this when tearing the event link down. Disconnect ends the connection made
        /// in CreateSink; any exception, including one from a null cookie, is discarded, so
        /// teardown carries on either way.
        /// </summary>
        protected override void DetachSink() {
            try {
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// AxHost calls this once the ActiveX object exists. GetOcx returns that object, and the
        /// cast to _DVideoCap gives the interface every member forwards to. If the cast throws, the
        /// empty catch leaves ocx null, and every property and method then reports
        /// InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces() {
            try {
                this.ocx = ((VIDEOCAPLib._DVideoCap)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Internal entry point that fires ClickEvent. The null test covers the case with no
        /// subscribers, where the delegate field is null.
        /// </summary>
        internal void RaiseOnClickEvent(object sender, System.EventArgs e) {
            if ((this.clickEventHandler != null)) {
                this.clickEventHandler(sender, e);
            }
        }
        
        /// <summary>
        /// Fires MouseMoveEvent with the control's event args object passed through untouched; it
        /// does nothing when there are no subscribers.
        /// </summary>
        internal void RaiseOnMouseMoveEvent(object sender, _DVideoCapEvents_MouseMoveEvent e) {
            if ((this.mouseMoveEventHandler != null)) {
                this.mouseMoveEventHandler(sender, e);
            }
        }
        
        /// <summary>
        /// Fires DblClick, skipping the call when the field is null because nothing is subscribed.
        /// </summary>
        internal void RaiseOnDblClick(object sender, System.EventArgs e) {
            if ((this.dblClickHandler != null)) {
                this.dblClickHandler(sender, e);
            }
        }
        
        /// <summary>
        /// Fires Capturing with its args passed through unchanged, skipping the call when there are
        /// no subscribers.
        /// </summary>
        internal void RaiseOnCapturing(object sender, _DVideoCapEvents_CapturingEvent e) {
            if ((this.capturingHandler != null)) {
                this.capturingHandler(sender, e);
            }
        }
    }
}
