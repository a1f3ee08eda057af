/*
 * A Windows Forms control that hosts an XNA GraphicsDevice and draws an interactive 3D view into
 * itself, or into a separate full-screen window. Once a parent is set, CreateDevice builds the
 * device, effects and a 32 ms timer, resets the device and calls LoadContent. From then on, Draw
 * clears the target, resets render states, calls the virtual OnDraw, optionally overlays a grid,
 * and presents. Keyboard and mouse handlers move the shared Camera and redraw when the timer is
 * stopped, while the timer steps animation frames or redraws after camera changes. Subclasses use
 * the protected helpers to turn M3GM model data into shared vertex and index lists and to draw
 * boxes, polygons, cylinders, spheres, planes and sprites.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Framework;
using Syvara.Files;

namespace Syvara.Browser.Views.Xna
{
    /// <summary>
    /// Base view for the XNA-backed browser views; subclasses override LoadContent, UnloadContent
    /// and OnDraw and call the protected drawing helpers from inside OnDraw.
    /// </summary>
    internal class GraphicsView : UserControl
    {
        /// <summary>
        /// Used by GetService to resolve host services such as IStatusBarService and IUIService.
        /// </summary>
        private IServiceProvider serviceProvider;

        /// <summary>
        /// Device-bound resources created in CreateDevice and released in Dispose; they are null
        /// until a parent has been set.
        /// </summary>
        protected SpriteBatch spriteBatch;
        protected GraphicsDevice device;
        protected VertexDeclaration positionDeclaration;
        protected BasicEffect basicEffect;
        /// <summary>
        /// Shared effect used by all the primitive helpers; Draw and MakeScreenshot set its
        /// ViewProjection from the camera before OnDraw runs.
        /// </summary>
        protected GenericEffect effect;

        private IStatusBarService statusBarService;
        
        /// <summary>
        /// Lazily built 1x1 textures, created on first access through their properties and disposed
        /// with the view.
        /// </summary>
        private Texture2D whiteTexture;
        private Texture2D transparentTexture;
        private Texture2D blueTexture;
        
        /// <summary>
        /// Only read through the Wireframe property here; nothing in this class sets it after
        /// construction.
        /// </summary>
        private bool wireframe;
        /// <summary>
        /// Camera.Version as seen by the last timer tick, so a tick redraws a static scene only
        /// when the camera has changed since then.
        /// </summary>
        private int cameraVersion;
        /// <summary>
        /// Current animation frame, kept in the range 0 to frameCount - 1 by the setters, the timer
        /// and the comma and period keys.
        /// </summary>
        private int frame;
        private int frameCount;
        /// <summary>
        /// Environment.TickCount divided by 16, refreshed at the start of each Draw for time-based
        /// effects in subclasses.
        /// </summary>
        private int realTimeFrame;
        /// <summary>
        /// Reset to zero by each Draw; subclasses add to it through DrawPrimitiveCount.
        /// </summary>
        private int primitiveCount;
        
        private Camera camera;

        private VertexBuffer gridVertexBuffer;

        /// <summary>
        /// Mouse position at the previous mouse event, so OnMouseMove works with the movement since
        /// that event and not since the button press.
        /// </summary>
        private int startX;
        private int startY;

        /// <summary>
        /// True until the first background paint, and set again on every resize, so the background
        /// is erased only at those times.
        /// </summary>
        private bool firstPaint;
        private bool fullScreen;
        private FullScreenWindow fullScreenWindow;
        private Timer timer;
        private CameraSettingsControl cameraSettings;
        
        /// <summary>
        /// Corners of the unit cube from (0,0,0) to (1,1,1); the box helpers scale and translate it
        /// with the effect's World matrix.
        /// </summary>
        static readonly Vector3[] boxVertices = new Vector3[] {
            new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0),
            new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(0, 1, 1), new Vector3(1, 1, 1),
        };
        /// <summary>
        /// Twelve index pairs for a LineList, one pair per cube edge: the z = 0 face, the four
        /// edges along Z, then the z = 1 face.
        /// </summary>
        static readonly short[] wireframeBoxIndices = new short[] {
            0, 1, 1, 3, 3, 2, 2, 0,
            0, 4, 1, 5, 2, 6, 3, 7,
            4, 5, 5, 7, 7, 6, 6, 4,
        };
        /// <summary>
        /// Twelve triangles, two per cube face, drawn with culling off so their winding order does
        /// not matter.
        /// </summary>
        static readonly short[] solidBoxIndices = new short[] {
            0, 1, 2, 2, 1, 3,
            4, 5, 6, 6, 5, 7,
            0, 1, 4, 4, 1, 5,
            2, 3, 6, 6, 3, 7,
            2, 0, 6, 6, 0, 4,
            3, 1, 7, 7, 1, 5,
        };
        /// <summary>
        /// Full clip-space quad from -1 to 1, ordered for a two-triangle TriangleStrip, with
        /// texture coordinates running 0 to 1.
        /// </summary>
        static readonly VertexPositionTexture[] spriteRectangle = new VertexPositionTexture[] {
            new VertexPositionTexture(new Vector3(1, -1, 0), Vector2.UnitX), // Lower right
            new VertexPositionTexture(new Vector3(1, 1, 0), Vector2.One), // Upper right
            new VertexPositionTexture(new Vector3(-1, -1, 0), Vector2.Zero), // Lower left
            new VertexPositionTexture(new Vector3(-1, 1, 0), Vector2.UnitY), // Upper left
        };

        private bool showGrid;
        private int lastScreenshotNumber;

        /// <summary>
        /// Background colour of each normal frame; screenshots clear to silver.
        /// </summary>
        private Color clearColor = new Color(51, 51, 51);

        #region Constructors and Destructor

        /// <summary>
        /// Only sets up state that needs no device; the device itself is created later, when
        /// OnParentChanged sees a parent.
        /// </summary>
        public GraphicsView(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

            // UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint, and Selectable
            // lets the control take focus so key events reach it.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.Selectable |
                ControlStyles.UserMouse |
                ControlStyles.AllPaintingInWmPaint,
                true);

            this.firstPaint = true;
            this.frameCount = 1;
            this.wireframe = false;
            this.fullScreenWindow = new FullScreenWindow();
            // The full-screen window forwards its input to this control's own handlers, so camera
            // controls and shortcuts work the same in both modes.
            this.fullScreenWindow.KeyDown += new KeyEventHandler(this.fullScreenWindow_KeyDown);
            this.fullScreenWindow.MouseDown += new MouseEventHandler(this.fullScreenWindow_MouseDown);
            this.fullScreenWindow.MouseUp += new MouseEventHandler(this.fullScreenWindow_MouseUp);
            this.fullScreenWindow.MouseMove += new MouseEventHandler(this.fullScreenWindow_MouseMove);
            this.fullScreenWindow.MouseWheel += new MouseEventHandler(this.fullScreenWindow_MouseWheel);

            this.camera = new Camera();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Creates the device only once, on the first time the control gets a parent; later
            // reparenting keeps the existing device.
            if (this.Parent != null && this.device == null)
                CreateDevice();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The window the device presents into and whose size, cursor and mouse capture are used:
        /// the full-screen window in full-screen mode, otherwise this control.
        /// </summary>
        private Control RenderWindow
        {
            get
            {
                if (this.fullScreen)
                    return this.fullScreenWindow;
                return this;
            }
        }

        [Browsable(false)]
        public bool Wireframe
        {
            get
            {
                return wireframe;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int Frame
        {
            get
            {
                return frame;
            }
            set
            {
                // Wraps the value into range, so with FrameCount 10, setting 23 gives frame 3; the
                // C# remainder keeps the sign of a negative value.
                frame = value % frameCount;
            }
        }

        [Browsable(false)]
        public Camera Camera
        {
            get
            {
                return camera;
            }
        }

        /// <summary>
        /// Changing the value redraws at once, since the grid is drawn from Draw only when this
        /// flag is set.
        /// </summary>
        protected bool ShowGrid
        {
            get
            {
                return showGrid;
            }
            set
            {
                if (showGrid == value)
                    return;

                showGrid = value;
                // Forces update
                Draw();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int FrameCount
        {
            get
            {
                return frameCount;
            }
            set
            {
                frameCount = value;
                // Re-wraps the current frame, so shrinking FrameCount from 10 to 4 while on frame
                // 6 leaves frame 2.
                frame %= frameCount;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FullScreen
        {
            get
            {
                return fullScreen;
            }
            set
            {
                if (fullScreen == value)
                    return;

                fullScreen = value;
                // Switching mode resets the device so it presents into the other window, which
                // ResetDevice also shows or hides.
                ResetDevice();
            }
        }

        #endregion

        #region Public Methods

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The device paints the whole client area, so the background is erased only on the
            // first paint after creation or a resize, which keeps the control from flickering
            // between frames.
            if (!this.firstPaint)
                return;

            base.OnPaintBackground(e);
            this.firstPaint = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // While an animation is playing, the timer does the drawing; a paint message draws
            // only when the timer is stopped or there is at most one frame.
            if ((timer != null && !timer.Enabled) || frameCount <= 1)
                Draw();
        }

        /// <summary>
        /// Builds device settings with a 24-bit depth buffer and an 8-bit stencil; full screen is
        /// done by presenting into a separate window, so IsFullScreen stays false.
        /// </summary>
        private PresentationParameters GetPresentationParameters()
        {
            PresentationParameters p = new PresentationParameters();

            p.DepthStencilFormat = DepthFormat.Depth24Stencil8;

            p.DeviceWindowHandle = this.Handle;
            p.IsFullScreen = false;

            if (this.fullScreen)
            {
                p.DeviceWindowHandle = this.fullScreenWindow.Handle;
            }
            else
            {
                p.DeviceWindowHandle = this.Handle;
            }

            return p;
        }

        private void CreateDevice()
        {
            GraphicsAdapter adapter = GraphicsAdapter.DefaultAdapter;

            // Uses the HiDef profile when the default adapter supports it and falls back to Reach
            // otherwise.
            if (adapter.IsProfileSupported(GraphicsProfile.HiDef))
                this.device = new GraphicsDevice(adapter, GraphicsProfile.HiDef, GetPresentationParameters());
            else
                this.device = new GraphicsDevice(adapter, GraphicsProfile.Reach, GetPresentationParameters());

            // Starting pose: turned 180 degrees, 20 units back and 9 units up from the reset view.
            camera.ResetView();
            camera.RotateLeftRight(180);
            camera.MoveBackward(20);
            camera.MoveUp(9);

            // Position-only vertex layout, passed to every DrawUser* call that draws plain Vector3
            // arrays.
            this.positionDeclaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0)
            );

            this.effect = GenericEffect.Create(this.device);

            this.basicEffect = new BasicEffect(device);
            this.spriteBatch = new SpriteBatch(device);

            this.timer = new Timer();
            // Ticks about 30 times a second to advance animation frames or pick up camera changes.
            this.timer.Interval = 32;
            this.timer.Tick += new EventHandler(this.timer_Tick);

            // ResetDevice sizes the camera to the render window and starts the timer, so it runs
            // before LoadContent and before the camera event is hooked up.
            ResetDevice();

            LoadContent();

            this.camera.CameraChanged += new EventHandler(this.camera_CameraChanged);
        }

        /// <summary>
        /// With the timer stopped, camera changes must redraw right away; with it running,
        /// timer_Tick redraws after comparing camera versions.
        /// </summary>
        private void camera_CameraChanged(object sender, EventArgs e)
        {
            if (!this.timer.Enabled)
                Draw();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.whiteTexture != null)
                    this.whiteTexture.Dispose();

                if (this.transparentTexture != null)
                    this.transparentTexture.Dispose();
                
                if (this.blueTexture != null)
                    this.blueTexture.Dispose();

                if (this.spriteBatch != null)
                    this.spriteBatch.Dispose();

                if (this.gridVertexBuffer != null)
                    this.gridVertexBuffer.Dispose();
            
                if (this.positionDeclaration != null)
                    this.positionDeclaration.Dispose();

                if (this.effect != null)
                    this.effect.Dispose();

                if (this.basicEffect != null)
                    this.basicEffect.Dispose();

                if (this.device != null)
                {
                    // UnloadContent runs while the device still exists, so subclasses can release
                    // device resources before the device is disposed.
                    UnloadContent();
                    this.device.Dispose();
                    this.device = null;
                }

                if (cameraSettings != null)
                    (this.cameraSettings.Parent ?? this.cameraSettings).Dispose();

                if (this.timer != null)
                    this.timer.Dispose();

                this.fullScreenWindow.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the device on demand if the handle already exists, then runs a full unload and
        /// load cycle so subclasses can rebuild device resources.
        /// </summary>
        protected void ReloadContent()
        {
            if (this.device == null && IsHandleCreated)
                CreateDevice();

            if (this.device != null)
            {
                UnloadContent();
                LoadContent();
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A resize makes the next background paint erase the control again.
            firstPaint = true;

            if (this.device != null)
            {
                ResetDevice();
                Draw();
            }
        }

        /// <summary>
        /// Applies the current mode and size to the device; it is skipped while there is no owning
        /// form, the form is minimized or the client area is empty, and the camera's view size is
        /// updated only when a reset happens.
        /// </summary>
        private void ResetDevice()
        {
            Form form = FindForm();

            if (form == null || form.WindowState == FormWindowState.Minimized || this.ClientSize.IsEmpty)
                return;

            // The full-screen window is shown or hidden before the reset so the device presents
            // into the right window.
            this.fullScreenWindow.Visible = fullScreen;
            device.Reset(GetPresentationParameters());
            camera.ViewHeight = RenderWindow.Height;
            camera.ViewWidth = RenderWindow.Width;

            // In windowed mode the owning form is activated again so it has focus after the mode
            // change.
            if (!fullScreen)
                form.Activate();

            // Each successful reset starts the timer, which also undoes a pause set with Space.
            timer.Enabled = true;
        }

        /// <summary>
        /// One-pixel texture with every colour bit set, used as the neutral texture for geometry
        /// that has none.
        /// </summary>
        protected Texture2D WhiteTexture 
        {
            get
            {
                if (whiteTexture == null)
                    whiteTexture = CreateTexture<int>(1, 1, new int[] { -1 });

                return whiteTexture;
            }
        }
        protected Texture2D TransparentTexture
        {
            get
            {
                if (transparentTexture == null)
                    transparentTexture = CreateTexture<int>(1, 1, new int[] { unchecked((int)0x40ffffff) });

                return transparentTexture;
            }
        }
        protected Texture2D BlueTexture
        {
            get
            {
                if (blueTexture == null)
                    blueTexture = CreateTexture<int>(1, 1, new int[] { unchecked((int)0x50800000) });

                return blueTexture;
            }
        }

        /// <summary>
        /// Renders one frame; it does nothing until the device exists.
        /// </summary>
        public void Draw()
        {
            if (device == null)
                return;

            realTimeFrame = Environment.TickCount / 16;

            device.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, clearColor, 1, 0);

            primitiveCount = 0;

            // States are reset each frame because OnDraw, the grid and SpriteBatch may change
            // them; culling is off so one-sided geometry shows from both sides.
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.AnisotropicWrap;

            effect.ViewProjection = camera.ViewProjection;

            OnDraw();

            // The grid is drawn after the scene so that, with depth reads on and depth writes off,
            // scene objects hide it and it never hides them.
            if (showGrid)
                DrawGrid();

            try
            {
                device.Present();
            }
            catch (DeviceLostException)
            {
                // If the device is lost during Present, it is reset with its current parameters
                // and the frame is dropped; the next Draw renders again.
                device.Reset();
            }
        }

        /// <summary>
        /// Renders the scene again into an offscreen target the size of the render window, with a
        /// silver background and without the grid, then writes it as a PNG under a Screenshots
        /// folder next to the executable.
        /// </summary>
        private void MakeScreenshot()
        {
            if (device == null)
                return;

            int w = this.RenderWindow.Width;
            int h = this.RenderWindow.Height;

            using (RenderTarget2D target = new RenderTarget2D(device, w, h, false, SurfaceFormat.Color, DepthFormat.Depth16))
            {
                try
                {
                    device.SetRenderTarget(target);
                    device.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.Silver, 1, 0);

                    device.BlendState = BlendState.Opaque;
                    device.RasterizerState = RasterizerState.CullNone;
                    device.DepthStencilState = DepthStencilState.Default;
                    device.SamplerStates[0] = SamplerState.AnisotropicWrap;

                    effect.ViewProjection = camera.ViewProjection;

                    OnDraw();
                }
                finally
                {
                    // The back buffer is restored in finally so that an exception in OnDraw does
                    // not leave later frames drawing into the disposed target.
                    device.SetRenderTarget(null);
                }

                string directoryPath = System.IO.Path.Combine(Application.StartupPath, "Screenshots");

                if (!System.IO.Directory.Exists(directoryPath))
                    System.IO.Directory.CreateDirectory(directoryPath);

                // lastScreenshotNumber is advanced past existing files, so later screenshots in
                // the same session start searching from there.
                string path = MakeUniqueFileName(directoryPath, "screen_shot", ".png", ref lastScreenshotNumber, 99999);

                using (Stream stream = System.IO.File.Create(path))
                {
                    target.SaveAsPng(stream, target.Width, target.Height);
                }
            }
        }

        /// <summary>
        /// Finds the first free file name from lastNumber up to maxNumber, zero-padded to the width
        /// of maxNumber; with maxNumber 99999 and lastNumber 7 it tries screen_shot00007.png first.
        /// </summary>
        private static string MakeUniqueFileName(
            string dirPath, string prefix, string extension, ref int lastNumber, int maxNumber)
        {
            int n = maxNumber.ToString().Length;

            string indexString;
            string filename;

            while (lastNumber <= maxNumber)
            {
                indexString = lastNumber.ToString().PadLeft(n, '0');
                filename = string.Format("{0}{1}{2}", prefix, indexString, extension);
                filename = System.IO.Path.Combine(dirPath, filename);

                if (!System.IO.File.Exists(filename))
                    return filename;

                // lastNumber is passed by ref, so each number found to be taken is skipped by
                // later calls as well.
                ++lastNumber;
            }

            // If every number up to maxNumber is taken, it returns the all-zero name, which
            // File.Create then overwrites.
            indexString = string.Empty.PadLeft(n, '0');
            filename = string.Format("{0}{1}{2}", prefix, indexString, extension);
            return System.IO.Path.Combine(dirPath, filename);
        }

        protected int DrawPrimitiveCount 
        {
            get
            {
                return primitiveCount;
            }
            set
            {
                primitiveCount = value;
            }
        }

        #endregion

        #region Protected Interface

        /// <summary>
        /// Returns null when the provider has no such service, and the as-less cast requires the
        /// service to be of type T.
        /// </summary>
        protected T GetService<T>() where T : class
        {
            return (T)serviceProvider.GetService(typeof(T));
        }

        protected IStatusBarService StatusBarService
        {
            get
            {
                // Resolved once and then cached; a null result is looked up again on each access.
                if (statusBarService == null)
                    statusBarService = GetService<IStatusBarService>();
                return statusBarService;
            }
        }

        #endregion

        #region Abstract Protected Interface

        protected virtual void OnDraw()
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Uploads the array into a write-only vertex buffer whose layout is taken from T, so T
        /// must be a vertex type.
        /// </summary>
        protected VertexBuffer CreateVertexBuffer<T>(T[] vertices) where T : struct
        {
            VertexBuffer buffer = new VertexBuffer(device, typeof(T), vertices.Length, BufferUsage.WriteOnly);
            buffer.SetData(vertices);
            return buffer;
        }

        protected IndexBuffer CreateIndexBuffer(ushort[] indices)
        {
            IndexBuffer buffer = new IndexBuffer(device, typeof(ushort), indices.Length, BufferUsage.WriteOnly);
            buffer.SetData(indices);
            return buffer;
        }

        /// <summary>
        /// Creates an unmipped texture in SurfaceFormat.Color and fills it from colorData, which
        /// must hold width * height elements.
        /// </summary>
        private Texture2D CreateTexture<T>(int width, int height, T[] colorData) where T : struct
        {
            Texture2D texture = new Texture2D(device, width, height, false, SurfaceFormat.Color);
            texture.SetData(colorData);
            return texture;
        }

        #endregion

        #region Event Handlers

        private void fullScreenWindow_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        private void fullScreenWindow_MouseWheel(object sender, MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        private void fullScreenWindow_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void fullScreenWindow_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        private void fullScreenWindow_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// Arrow keys normally move focus between controls; marking them as input keys lets
        /// OnKeyDown receive them for camera rotation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                // Escape only leaves full-screen mode; it does nothing when already windowed.
                case Keys.Escape:
                    this.FullScreen = false;
                    break;

                // Space pauses or resumes the timer, which stops both animation and timer-driven
                // redraws.
                case Keys.Space:
                    if (this.timer != null)
                        this.timer.Enabled = !this.timer.Enabled;
                    break;

                // Arrow keys turn the camera in 5-degree steps; Left and Up use the negative sign
                // relative to Right and Down.
                case Keys.Left:
                    this.camera.RotateLeftRight(5);
                    break;

                case Keys.Right:
                    this.camera.RotateLeftRight(-5);
                    break;

                case Keys.Up:
                    this.camera.RotateUpDown(-5);
                    break;

                case Keys.Down:
                    this.camera.RotateUpDown(5);
                    break;

                // W and Z both move forward, and A and Q both move left, so the same keys work on
                // QWERTY and AZERTY layouts; holding Ctrl moves 25 units instead of 5.
                case Keys.W:
                case Keys.Z:
                    if (e.Control)
                        camera.MoveForward(25);
                    else
                        camera.MoveForward(5);
                    break;

                case Keys.S:
                    if (e.Control)
                        camera.MoveBackward(25);
                    else
                        camera.MoveBackward(5);
                    break;

                case Keys.A:
                case Keys.Q:
                    if (e.Control)
                        camera.MoveLeft(25);
                    else
                        camera.MoveLeft(5);
                    break;

                case Keys.D:
                    if (e.Control)
                        camera.MoveRight(25);
                    else
                        camera.MoveRight(5);
                    break;

                case Keys.C:
                    IUIService service = GetService<IUIService>();
                    if (service == null)
                        break;

                    // A new settings control is made when there is none, it has been disposed, or
                    // it has been removed from its container.
                    if (cameraSettings == null || cameraSettings.IsDisposed || cameraSettings.Parent == null)
                    {
                        // A closed tab only detaches its control, so the old one goes here.
                        if (cameraSettings != null)
                            cameraSettings.Dispose();
                        cameraSettings = new CameraSettingsControl();
                        cameraSettings.Camera = camera;

                        IWin32Window owner = service.GetDialogOwnerWindow();
                        TabStrip tabStrip = new TabStrip();
                        tabStrip.Items.Add(new TabStripItem("Camera", cameraSettings));

                        // The dialog owner window is taken to be the main AppForm, and the tab
                        // strip is added to its dock panel.
                        AppForm appForm = (AppForm)owner;
                        appForm.dockPanel.Controls.Add(tabStrip);
                    }
                    break;

                case Keys.G:
                    ShowGrid = !ShowGrid;
                    break;

                case Keys.F11:
                    this.FullScreen = !this.FullScreen;
                    break;

                case Keys.F12:
                    MakeScreenshot();
                    break;

                // Comma and period pause the timer and step one frame back or forward, stopping at
                // the first and last frame rather than wrapping.
                case Keys.Oemcomma:
                    if (this.timer != null)
                    {
                        this.timer.Enabled = false;
                        if (this.frame > 0)
                        {
                            this.frame--;
                            Draw();
                        }
                    }
                    break;

                case Keys.OemPeriod:
                    if (this.timer != null)
                    {
                        this.timer.Enabled = false;
                        if (this.frame < this.frameCount - 1)
                        {
                            this.frame++;
                            Draw();
                        }
                    }
                    break;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // The cursor shows the drag mode: a cross for rotating with the left button and a hand
            // for panning with the right.
            if (e.Button == MouseButtons.Left)
            {
                this.RenderWindow.Cursor = Cursors.Cross;
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.RenderWindow.Cursor = Cursors.Hand;
            }

            // Capturing the mouse keeps move events coming when the pointer leaves the window;
            // OnMouseMove acts only while captured.
            this.RenderWindow.Capture = true;
            this.startX = e.X;
            this.startY = e.Y;

            if (this.timer != null && !this.timer.Enabled)
                Draw();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!this.RenderWindow.Capture)
                return;

            float dx = e.X - this.startX;
            float dy = e.Y - this.startY;

            this.startX = e.X;
            this.startY = e.Y;

            if (e.Button == MouseButtons.Left)
            {
                this.RenderWindow.Cursor = Cursors.Cross;

                // The angle grows with drag distance but levels off: a 10-pixel move turns about
                // 1.1 degrees and a 512-pixel move turns 45 degrees.
                float yawAngle = MathHelper.ToDegrees((float)Math.Atan(dx / 512));
                float pitchAngle = MathHelper.ToDegrees((float)Math.Atan(dy / 512));

                camera.RotateLeftRight(-yawAngle);
                camera.RotateUpDown(pitchAngle);
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.RenderWindow.Cursor = Cursors.Hand;

                // Right drag pans a quarter of a unit per pixel, so a 40-pixel move shifts the
                // camera 10 units.
                camera.MoveLeft(dx / 4);
                camera.MoveUp(dy / 4);
            }

            if (!this.timer.Enabled)
                Draw();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            this.RenderWindow.Cursor = Cursors.Arrow;
            // Releasing any button ends the drag, so the next OnMouseMove does nothing until a new
            // button press.
            this.RenderWindow.Capture = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // A standard wheel notch of 120 moves the camera 12 units; negative deltas move it
            // backward.
            this.camera.MoveForward(e.Delta / 10f);

            if (!this.timer.Enabled)
                Draw();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // With several frames, every tick advances the frame, wrapping from the last back to
            // 0, steps a camera animation if there is one, and redraws; a single-frame scene
            // redraws only when the camera version has grown.
            if (this.frameCount > 1)
            {
                this.frame = (this.frame + 1) % this.frameCount;
                if (this.camera.Animation != null)
                    this.camera.AnimationFrame++;
                Draw();
            }
            else if (this.camera.Version > cameraVersion)
            {
                Draw();
            }

            // Recorded on every tick so the next tick compares against this camera state.
            cameraVersion = camera.Version;
        }

        #endregion

        public int RealTimeFrame
        {
            get
            {
                return realTimeFrame;
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                return device;
            }
        }

        /// <summary>
        /// Appends one M3GM mesh to shared vertex and index lists, so several meshes can share one
        /// buffer; VertexBase and StartIndex record where this mesh begins, and its indices stay
        /// relative to its own first vertex.
        /// </summary>
        protected Geometry CreateGeometry(M3GMInstance m3gm, List<VertexPositionNormalTexture> meshVertices, List<ushort> meshIndices)
        {
            Geometry geometry = new Geometry();

            PNTAInstance blockPoints = m3gm.Points;
            VCRAInstance blockVertexNormals = m3gm.VertexNormals;
            TXCAInstance blockTexCoords = m3gm.TexCoords;
            IDXAInstance blockTriStrips = m3gm.TriStrips;
            VCRAInstance blockFaceNormals = m3gm.FaceNormals;
            IDXAInstance blockFaces = m3gm.Faces;
            TXMPInstance blockTexture = m3gm.Texture;

            geometry.VertexCount = blockPoints.Count;
            geometry.VertexBase = meshVertices.Count;
            geometry.StartIndex = meshIndices.Count;
            geometry.Source = m3gm;

            // Meshes without vertex normals get an upward normal on every vertex.
            if (blockVertexNormals != null)
            {
                for (int i = 0; i < blockPoints.Count; i++)
                    meshVertices.Add(new VertexPositionNormalTexture(blockPoints[i], blockVertexNormals[i], blockTexCoords[i]));
            }
            else
            {
                for (int i = 0; i < blockPoints.Count; i++)
                    meshVertices.Add(new VertexPositionNormalTexture(blockPoints[i], Vector3.Up, blockTexCoords[i]));
            }

            ushort[] indices = new ushort[3];
            int index = 0;
            int faceIndex = 0;

            for (int i = 0; i < blockTriStrips.Count; i++)
            {
                // A negative entry starts a new strip: clearing its sign bit gives the first
                // vertex, and the next two entries finish the first triangle.
                if (blockTriStrips[i] < 0)
                {
                    indices[0] = (ushort)(blockTriStrips[i] & 0x7fffffff);
                    i++;
                    indices[1] = (ushort)blockTriStrips[i];
                    i++;
                    index = 0;
                }
                else
                {
                    // Each following entry replaces slots 0 and 1 in turn with the previous third
                    // vertex; strip a, b, c, d, e yields (a,b,c), (c,b,d), (c,d,e), so the winding
                    // flips every other triangle.
                    indices[index] = indices[2];
                    index = (index + 1) % 2;
                }

                indices[2] = (ushort)blockTriStrips[i];

                Vector3 v0 = blockPoints[indices[0]];
                Vector3 v1 = blockPoints[indices[1]];
                Vector3 v2 = blockPoints[indices[2]];

                if (blockFaceNormals != null)
                {
                    // The stored face normal for this triangle is looked up through Faces by
                    // triangle order, so faceIndex must count triangles exactly as the strips
                    // produce them.
                    Vector3 normalTest = Vector3.Normalize(blockFaceNormals[blockFaces[faceIndex]]);
                    Vector3 normalRecalc = Vector3.Normalize(Vector3.Cross(v1 - v0, v2 - v0));

                    // When the winding normal points against the stored face normal, the triangle
                    // is written in reverse so all triangles face the same way as the stored
                    // normals.
                    if (Vector3.Dot(normalTest, normalRecalc) < 0)
                    {
                        meshIndices.Add(indices[2]);
                        meshIndices.Add(indices[1]);
                        meshIndices.Add(indices[0]);
                    }
                    else
                    {
                        meshIndices.Add(indices[0]);
                        meshIndices.Add(indices[1]);
                        meshIndices.Add(indices[2]);
                    }
                }
                else
                {
                    meshIndices.Add(indices[0]);
                    meshIndices.Add(indices[1]);
                    meshIndices.Add(indices[2]);
                }

                faceIndex++;
            }

            // Counts only the triangles this call added, since the index list may already hold
            // other meshes.
            geometry.PrimitiveCount = (meshIndices.Count - geometry.StartIndex) / 3;

            if (blockTexture != null)
            {
                geometry.Texture = blockTexture.Load(this.GraphicsDevice);

                // The two 8888 formats are treated as opaque; any other texture format marks the
                // geometry as transparent.
                if (blockTexture.Format == TXMPFormat.TEXTURE_ARGB8888 || blockTexture.Format == TXMPFormat.TEXTURE_XRGB8888)
                    geometry.Transparent = false;
                else
                    geometry.Transparent = true;

                TXMPInstance envMapBlock = blockTexture.EnvironmentMap;

                if (envMapBlock != null)
                {
                    geometry.EnvTexture = envMapBlock.Load(this.GraphicsDevice);
                }
            }
            else
            {
                // Untextured meshes use the shared white texture, so the same textured drawing
                // path works for them.
                geometry.Texture = this.WhiteTexture;
            }

            return geometry;
        }

        protected void DrawWireframeBox(BoundingBox box, Color color)
        {
            // Converts the box's corners into an origin and a size for the unit-cube helper.
            DrawWireframeBox(box.Min, box.Max - box.Min, color);
        }

        protected void DrawSolidBox(BoundingBox box, Color color)
        {
            DrawSolidBox(box.Min, box.Max - box.Min, color);
        }

        /// <summary>
        /// Scales the unit cube by size and then moves it to position, so position is the minimum
        /// corner.
        /// </summary>
        protected void DrawWireframeBox(Vector3 position, Vector3 size, Color color)
        {
            effect.CurrentTechnique = effect.PositionTechnique;
            effect.Color = color;
            effect.World = Matrix.CreateScale(size) * Matrix.CreateTranslation(position);

            effect.CurrentTechnique.Passes[0].Apply();

            device.DrawUserIndexedPrimitives(
                PrimitiveType.LineList,
                boxVertices, 0, 8,
                wireframeBoxIndices, 0, 12,
                positionDeclaration);
        }

        /// <summary>
        /// Draws the cube edges with whatever effect technique, colour and World matrix were last
        /// applied.
        /// </summary>
        protected void DrawWireframeBox()
        {
            device.DrawUserIndexedPrimitives(
                PrimitiveType.LineList,
                boxVertices, 0, 8,
                wireframeBoxIndices, 0, 12,
                positionDeclaration);
        }

        /// <summary>
        /// Draws the outline as an opaque line loop and then fills the polygon as a fan around
        /// points[0]; it needs at least three points, and the fan is correct only for convex
        /// polygons.
        /// </summary>
        protected void DrawPolygon(Vector3[] points, Color color)
        {
            effect.CurrentTechnique = effect.PositionTechnique;
            
            // Dropping alpha makes the outline opaque, while the fill below uses the full colour
            // with its alpha.
            effect.Color = new Color(color.ToVector3());
            effect.World = Matrix.Identity;

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.LineStrip, points, 0, points.Length - 1, positionDeclaration);

            // LineStrip does not close the loop, so the last-to-first edge is drawn as a separate
            // line.
            Vector3[] line = new Vector3[] { points[points.Length - 1], points[0] };
            device.DrawUserPrimitives(PrimitiveType.LineList, line, 0, 1, positionDeclaration);

            
            // Fan triangles for five points: (0,1,2), (0,2,3), (0,3,4), that is points.Length - 2
            // triangles.
            short[] triStrips = new short[(points.Length - 2) * 3];
            for (int i = 0; i < triStrips.Length; i += 3)
            {
                triStrips[i] = 0;
                triStrips[i + 1] = (short)(1 + i / 3);
                triStrips[i + 2] = (short)(2 + i / 3);
            }
            
            effect.Color = color;
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserIndexedPrimitives( 
                PrimitiveType.TriangleList, 
                points, 0, points.Length,
                triStrips, 0, triStrips.Length / 3,
                positionDeclaration);
        }

        protected void DrawSolidBox(Vector3 position, Vector3 size, Color color)
        {
            effect.CurrentTechnique = effect.PositionTechnique;
            effect.Color = color;
            effect.World = Matrix.CreateScale(size) * Matrix.CreateTranslation(position);

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserIndexedPrimitives(
                PrimitiveType.TriangleList,
                boxVertices, 0, 8,
                solidBoxIndices, 0, 12,
                positionDeclaration);
        }

        /// <summary>
        /// Builds a wireframe cylinder standing on position: 18 vertical edges at 20-degree steps,
        /// plus rings at the bottom and at the top.
        /// </summary>
        protected void DrawCylinder(Vector3 position, float height, float radius, Color color)
        {
            Vector3[] vertices = new Vector3[36];

            // Fills 36 vertices as bottom and top pairs, one pair per 20-degree step, for the 18
            // vertical lines of the LineList.
            for (int i = 0; i < vertices.Length; i += 2)
            {
                Vector3 temp = position;

                float angle = MathHelper.ToRadians(20 * (i / 2));
                temp.X += (float)Math.Cos(angle) * radius;
                temp.Z += (float)Math.Sin(angle) * radius;

                vertices[i] = temp;
                temp.Y += height;
                vertices[i + 1] = temp;
            }

            effect.CurrentTechnique = effect.PositionTechnique;
            effect.Color = color;
            effect.World = Matrix.Identity;
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, 18, positionDeclaration);

            // Reuses the array for the ring: i % 18 brings i = 18 back to angle 0 so the strip
            // closes, and each top point written at i + 1 is replaced by the next bottom point
            // except the last one.
            for (int i = 0; i < 19; i++)
            {
                Vector3 temp = position;

                float angle = MathHelper.ToRadians(20 * (i % 18));
                temp.X += (float)Math.Cos(angle) * radius;
                temp.Z += (float)Math.Sin(angle) * radius;

                vertices[i] = temp;
                temp.Y += height;
                vertices[i + 1] = temp;
            }

            device.DrawUserPrimitives(PrimitiveType.LineStrip, vertices, 0, 19, positionDeclaration);

            // Draws the same bottom ring again, moved up by height through the World matrix, as
            // the top ring.
            effect.World = Matrix.CreateTranslation(0, height, 0);
            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.LineStrip, vertices, 0, 18, positionDeclaration);
        }

        /// <summary>
        /// Builds a unit sphere of 15 longitude by 15 latitude lines and scales it by radius about
        /// center through the World matrix.
        /// </summary>
        protected void DrawWireframeSphere(Vector3 center, float radius, Color color)
        {
            List<Vector3> points = new List<Vector3>();

            // Index 0 is the north pole and index 1 the south pole; ring points start at index 2.
            points.Add(new Vector3(0, 1, 0));
            points.Add(new Vector3(0, -1, 0));

            int longitude = 15;
            int latitude = 15;

            // Fourteen rings between the poles, at polar angles of (i + 1) * pi / 15, each with 15
            // points rotated about the vertical axis.
            for (int i = 0; i < latitude - 1; i++)
            {
                float phi = (i + 1) * MathHelper.Pi / latitude;

                for (int j = 0; j < longitude; j++)
                {
                    float theta = j * MathHelper.TwoPi / longitude;

                    Quaternion rotation = Quaternion.CreateFromYawPitchRoll(theta, phi, 0);
                    Vector3 vertex = Vector3.Transform(Vector3.Up, rotation);

                    points.Add(vertex);
                }
            }

            List<int> indices = new List<int>();

            // Joins each ring point to the next one on the same ring, with the modulo wrapping the
            // last point back to the first.
            for (int i = 0; i < latitude - 1; i++)
            {
                for (int j = 0; j < longitude; j++)
                {
                    indices.Add(2 + j + i * longitude);
                    indices.Add(2 + (j + 1) % longitude + i * latitude);
                }
            }

            // Each meridian runs from the north pole through the ring point at the same position
            // on every ring to the south pole, as consecutive line pairs.
            for (int i = 0; i < longitude; i++)
            {
                indices.Add(0);
                for (int j = 0; j < latitude - 1; j++)
                {
                    // Each ring point ends one segment and starts the next.
                    indices.Add(2 + j * longitude + i);
                    indices.Add(2 + j * longitude + i);
                }
                indices.Add(1);
            }

            effect.CurrentTechnique = effect.PositionTechnique;
            effect.Color = color;
            effect.World = Matrix.CreateScale(radius) * Matrix.CreateTranslation(center);

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserIndexedPrimitives(
                PrimitiveType.LineList,
                points.ToArray(), 0, points.Count,
                indices.ToArray(), 0, indices.Count / 2,
                positionDeclaration);
        }

        /// <summary>
        /// Draws a plane as a large quad, 32768 units across, centred on the point of the plane
        /// nearest the origin.
        /// </summary>
        protected void DrawPlane(Plane plane, Color color)
        {
            Vector3 pNormal = plane.Normal;

            // Any vector perpendicular to the normal will do as a first in-plane direction; when
            // the normal lies along X the cross product is zero, so UnitY is used instead.
            Vector3 xAxis = Vector3.Cross(pNormal, Vector3.UnitX);

            if (xAxis.Length() == 0)
                xAxis = Vector3.UnitY;

            Vector3 yAxis = Vector3.Cross(xAxis, pNormal);
            Vector3 zAxis = Vector3.Cross(pNormal, yAxis);

            float planeScale = 16384;

            // For a plane with N·p + D = 0 and a unit normal, N * -D lies on the plane.
            float d = -plane.D;

            VertexPositionColor[] quad = new VertexPositionColor[4];
            quad[0] = new VertexPositionColor((-yAxis - zAxis) * planeScale + pNormal * d, color);
            quad[1] = new VertexPositionColor((-yAxis + zAxis) * planeScale + pNormal * d, color);
            quad[2] = new VertexPositionColor((yAxis - zAxis) * planeScale + pNormal * d, color);
            quad[3] = new VertexPositionColor((yAxis + zAxis) * planeScale + pNormal * d, color);

            // ColorTechnique uses the colour stored in each vertex, so effect.Color is not set
            // here.
            effect.CurrentTechnique = effect.ColorTechnique;
            effect.World = Matrix.Identity;

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
        }

        protected void DrawGrid()
        {
            // The grid vertices are built once and the buffer is kept for later frames.
            if (this.gridVertexBuffer == null)
            {
                VertexPositionColor[] vertices = new VertexPositionColor[404];

                int index = 0;

                Color color, color2;

                float y = 0;

                float range = 125.0f;
                float gridScale = 5f;

                // From -125 to 125 in 2.5-unit steps there are 101 positions, each giving one line
                // along Z and one along X: 404 vertices and 202 lines.
                for (float f = -range; f <= range; f += gridScale / 2)
                {
                    // The two lines through the origin are coloured: red for the one running along
                    // Z, blue for the one running along X.
                    if (f == 0)
                    {
                        color = Color.Red;
                        color2 = Color.Blue;
                    }
                    else if (Math.Abs(Math.Abs(f / (gridScale * 2.5f)) - Math.Truncate(Math.Abs(f / (gridScale * 2.5f)))) < 0.0001)
                    {
                        color = color2 = new Color(91, 91, 91);
                    }
                    else
                    {
                        color = color2 = new Color(61, 61, 61);
                    }

                    vertices[index].Position = new Vector3(f, y, -range);
                    vertices[index].Color = color;
                    index++;

                    vertices[index].Position = new Vector3(f, y, range);
                    vertices[index].Color = color;
                    index++;

                    vertices[index].Position = new Vector3(-range, y, f);
                    vertices[index].Color = color2;
                    index++;

                    vertices[index].Position = new Vector3(range, y, f);
                    vertices[index].Color = color2;
                    index++;
                }

                gridVertexBuffer = CreateVertexBuffer(vertices);
            }

            // The grid is tested against the depth buffer but does not write to it.
            device.DepthStencilState = DepthStencilState.DepthRead;
            device.SetVertexBuffer(gridVertexBuffer);
            
            effect.CurrentTechnique = effect.ColorTechnique;
            effect.World = Matrix.Identity;

            effect.CurrentTechnique.Passes[0].Apply();
            device.DrawPrimitives(PrimitiveType.LineList, 0, 202);
        }

        /// <summary>
        /// Draws the clip-space quad with whatever effect and texture were last applied.
        /// </summary>
        protected void DrawSprite()
        {
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, spriteRectangle, 0, 2);
        }
    }
}
