/*
 * Adapts IProcessorHost calls onto a single OpenGLInterface, forwarding each one and translating
 * the program's enums into OpenGL enumerant integers first. Enum values with no case throw
 * ApplicationException before anything reaches the interface. All GL state lives behind the one
 * openGl field. A frame goes like this: set Position, Start to make the context current, draw,
 * Stop to swap buffers, then Refresh to release the context. Immediate-mode vertices are bracketed
 * by SetMode and Reset, and display-list recording by SetIndexMode and Clear.
 */
using System;
using S3.GLI;

namespace BrivaTia
{
       public class GlRenderer : IProcessorHost
       {
              /// <summary>
              /// Every method forwards to this one instance, so a renderer drives exactly one
              /// interface and whatever context it holds.
              /// </summary>
              private OpenGLInterface openGl = new OpenGLInterface();


              /// <summary>
              /// Integer values of the OpenGL enumerants passed by the switch methods below; the
              /// interface takes plain ints, so they must match the standard values. Groups overlap
              /// numerically (Points and NoBuffer are both 0), so a constant only means something
              /// for the call it is used with.
              /// </summary>
              private class GlConstants
              {
                     public const int Points = 0;
                     public const int Lines = 1;
                     public const int LineLoop = 2;
                     public const int LineStrip = 3;
                     public const int Triangles = 4;
                     public const int TriangleStrip = 5;
                     public const int TriangleFan = 6;
                     public const int Quads = 7;
                     public const int QuadStrip = 8;
                     public const int Polygon = 9;
                     public const int NoBuffer = 0;
                     public const int FrontLeft = 1024;
                     public const int FrontRight = 1025;
                     public const int BackLeft = 1026;
                     public const int BackRight = 1027;
                     public const int Front = 1028;
                     public const int Back = 1029;
                     public const int Left = 1030;
                     public const int Right = 1031;
                     public const int FrontAndBack = 1032;
                     public const int Clockwise = 2304;
                     public const int CounterClockwise = 2305;
                     public const int DepthTest = 2929;
                     public const int Compile = 4864;
                     public const int CompileAndExecute = 4865;
                     public const int ModelView = 5888;
                     public const int Projection = 5889;
                     public const int Texture = 5890;
                     public const int PointMode = 6912;
                     public const int LineMode = 6913;
                     public const int FillMode = 6914;
                     public const int Flat = 7424;
                     public const int Smooth = 7425;
              }
              /// <summary>
              /// Dimension.Zero through Nine map in order onto primitive types 0 to 9; for example,
              /// Dimension.Four gives Triangles (4). Pair each call with Reset after the vertices
              /// are sent.
              /// </summary>
              public void SetMode(Dimension mode)
              {
                     int value;
                     switch (mode)
                     {
                            case Dimension.Zero: value = GlConstants.Points; break;
                            case Dimension.One: value = GlConstants.Lines; break;
                            case Dimension.Two: value = GlConstants.LineLoop; break;
                            case Dimension.Three: value = GlConstants.LineStrip; break;
                            case Dimension.Four: value = GlConstants.Triangles; break;
                            case Dimension.Five: value = GlConstants.TriangleStrip; break;
                            case Dimension.Six: value = GlConstants.TriangleFan; break;
                            case Dimension.Seven: value = GlConstants.Quads; break;
                            case Dimension.Eight: value = GlConstants.QuadStrip; break;
                            case Dimension.Nine: value = GlConstants.Polygon; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eBeginMode");
                     }
                     openGl.oglBegin(value);
              }

              public void Reset()
              {
                     // Closes the batch opened by SetMode.
                     openGl.oglEnd();
              }

              public void SetRgb(float x, float y, float z)
              {
                     // Between SetMode and Reset, each call emits one vertex.
                     openGl.oglVertex3f(x, y, z);
              }

              public void SetRgbDouble(double x, double y, double z)
              {
                     // Same as SetRgb at double precision.
                     openGl.oglVertex3d(x, y, z);
              }

              public void SetHsv(float red, float green, float blue)
              {
                     // Sets the current color, which applies to vertices emitted after it.
                     openGl.oglColor3f(red, green, blue);
              }

              public void SetValues(float[] color)
              {
                     // Passes a reference to the first element, so a null or empty array throws
                     // here before the interface is reached.
                     openGl.oglColor3fv(ref color[0]);
              }

              public void SetLevel(float size)
              {
                     // Sets the rasterized size of points drawn in Dimension.Zero batches.
                     openGl.oglPointSize(size);
              }

              /// <summary>
              /// Reads and writes the interface's ExtHDC handle directly, with no check; set it
              /// before Start.
              /// </summary>
              public IntPtr Position
              {
                     get
                     {
                            return openGl.ExtHDC;
                     }
                     set
                     {
                            openGl.ExtHDC = value;
                     }
              }

              public void Start()
              {
                     // GL calls from this renderer belong after this; Refresh is the counterpart.
                     openGl.auxMakeCurrent();
              }

              public void Stop()
              {
                     // Presents the finished frame.
                     openGl.oglSwapBuffers();
              }

              /// <summary>
              /// Calls auxInit twice, and only the second result decides the return value (true
              /// when it is non-zero). The first result is scaled by 0.2091 and rounded by
              /// Convert.ToInt32, which rounds halves to even. It is then XORed with a fixed
              /// constant and passed to the second call. For example, a first result of 10 becomes
              /// 2.091, rounds to 2, and 2 XOR the constant is passed on.
              /// </summary>
              public bool IsActive()
              {
                     int value = 0;
                     int result = openGl.auxInit(ref value);
                     value = Convert.ToInt32(result * 0.2091) ^ 183713840;
                     return openGl.auxInit(ref value) != 0;
              }

              public void SetMatrixAlt(double left, double right, double bottom, double top, double near, double far)
              {
                     // Multiplies the current matrix by a perspective frustum; SetMatrix is the
                     // orthographic counterpart.
                     openGl.oglFrustum(left, right, bottom, top, near, far);
              }

              public void Flush()
              {
                     // Resets whichever matrix SetPolicy last selected to the identity.
                     openGl.oglLoadIdentity();
              }

              /// <summary>
              /// Selects the matrix that Flush, SetMatrix, SetMatrixAlt, SetQuad and SetVector act
              /// on. Retry gives ModelView, None gives Projection and Fail gives Texture.
              /// </summary>
              public void SetPolicy(Policy policy)
              {
                     int value;
                     switch (policy)
                     {
                            case Policy.Retry: value = GlConstants.ModelView; break;
                            case Policy.None: value = GlConstants.Projection; break;
                            case Policy.Fail: value = GlConstants.Texture; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eMatrixMode");
                     }
                     openGl.oglMatrixMode(value);
              }

              public void SetMatrix(double left, double right, double bottom, double top, double near, double far)
              {
                     // Multiplies the current matrix by an orthographic projection.
                     openGl.oglOrtho(left, right, bottom, top, near, far);
              }

              public void SetQuad(float angle, float x, float y, float z)
              {
                     // Rotates the current matrix by angle degrees about the axis (x, y, z).
                     openGl.oglRotatef(angle, x, y, z);
              }

              public void SetVector(double x, double y, double z)
              {
                     // Translates the current matrix by (x, y, z).
                     openGl.oglTranslatef(x, y, z);
              }

              public void SetBounds(int x, int y, int width, int height)
              {
                     // Maps rendering onto the window rectangle whose lower-left corner is (x, y).
                     openGl.oglViewport(x, y, width, height);
              }

              public void SetCount(int list)
              {
                     // Runs a display list recorded between SetIndexMode and Clear.
                     openGl.oglCallList(list);
              }

              /// <summary>
              /// Builds the clear mask bit by bit: FlagN sets bit N-1. For example, Flag9 plus
              /// Flag15 gives 256 + 16384 = 16640. Options outside the twenty tested flags are
              /// dropped, and with none set the mask is 0.
              /// </summary>
              public void SetOptions(Options options)
              {
                     int mask = 0;
                     if ((options & Options.Flag1) != 0) mask |= 1;
                     if ((options & Options.Flag2) != 0) mask |= 2;
                     if ((options & Options.Flag3) != 0) mask |= 4;
                     if ((options & Options.Flag4) != 0) mask |= 8;
                     if ((options & Options.Flag5) != 0) mask |= 16;
                     if ((options & Options.Flag6) != 0) mask |= 32;
                     if ((options & Options.Flag7) != 0) mask |= 64;
                     if ((options & Options.Flag8) != 0) mask |= 128;
                     if ((options & Options.Flag9) != 0) mask |= 256;
                     if ((options & Options.Flag10) != 0) mask |= 512;
                     if ((options & Options.Flag11) != 0) mask |= 1024;
                     if ((options & Options.Flag12) != 0) mask |= 2048;
                     if ((options & Options.Flag13) != 0) mask |= 4096;
                     if ((options & Options.Flag14) != 0) mask |= 8192;
                     if ((options & Options.Flag15) != 0) mask |= 16384;
                     if ((options & Options.Flag16) != 0) mask |= 32768;
                     if ((options & Options.Flag17) != 0) mask |= 65536;
                     if ((options & Options.Flag18) != 0) mask |= 131072;
                     if ((options & Options.Flag19) != 0) mask |= 262144;
                     if ((options & Options.Flag20) != 0) mask |= 524288;
                     openGl.oglClear(mask);
              }

              public void SetQuadAlt(float red, float green, float blue, float alpha)
              {
                     // Sets the RGBA color a later SetOptions clear uses for the color buffer.
                     openGl.oglClearColor(red, green, blue, alpha);
              }

              public void Clear()
              {
                     // Ends the recording opened by SetIndexMode.
                     openGl.oglEndList();
              }

              public int GetIndex(int range)
              {
                     // Reserves range consecutive display-list names and returns the first one; in
                     // OpenGL a result of 0 means none were reserved.
                     return openGl.oglGenLists(range);
              }

              /// <summary>
              /// Opens list for recording. Unit.Pixels only records (Compile), while Unit.Points
              /// records and runs it (CompileAndExecute). Close it with Clear.
              /// </summary>
              public void SetIndexMode(int list, Unit unit)
              {
                     int value;
                     switch (unit)
                     {
                            case Unit.Pixels: value = GlConstants.Compile; break;
                            case Unit.Points: value = GlConstants.CompileAndExecute; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eListMode");
                     }
                     openGl.oglNewList(list, value);
              }

              public void SetKind(Kind2 kind)
              {
                     // Only Kind2.Default is accepted; any other value throws before depth testing
                     // is enabled.
                     if (kind != Kind2.Default)
                            throw new global::System.ApplicationException("Unknown parameter value: eGetTarget");
                     openGl.oglEnable(GlConstants.DepthTest);
              }

              /// <summary>
              /// Inactive selects flat shading; Active selects smooth, interpolated shading.
              /// </summary>
              public void SetState(State state)
              {
                     int value;
                     switch (state)
                     {
                            case State.Inactive: value = GlConstants.Flat; break;
                            case State.Active: value = GlConstants.Smooth; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eShadingModel");
                     }
                     openGl.oglShadeModel(value);
              }

              public void Close()
              {
                     // Shuts the interface down.
                     openGl.auxShutDown();
              }

              public void Dispose()
              {
                     // Pushes queued GL commands to execution; shutting down is done by Close.
                     openGl.oglFlush();
              }

              public void Refresh()
              {
                     // Releases the context that Start made current.
                     openGl.auxMakeNoneCurrent();
              }

              /// <summary>
              /// Passes all four arguments by reference, so changes the callee makes to text or the
              /// coordinates reach the caller.
              /// </summary>
              public void ReadColor(ref string text, ref float x, ref float y, ref float z)
              {
                     openGl.fntPrintAt(ref text, ref x, ref y, ref z);
              }

              /// <summary>
              /// Both enums are translated before oglPolygonMode runs, so a bad value in either one
              /// throws and nothing is sent. Format picks the face; for example, Format.Six gives
              /// Back (1029). Alignment picks how polygons are rasterized: Left as points, Center
              /// as lines, Right as filled.
              /// </summary>
              public void SetFormat(Format format, Alignment alignment)
              {
                     int face;
                     switch (format)
                     {
                            case Format.Zero: face = GlConstants.NoBuffer; break;
                            case Format.One: face = GlConstants.FrontLeft; break;
                            case Format.Two: face = GlConstants.FrontRight; break;
                            case Format.Three: face = GlConstants.BackLeft; break;
                            case Format.Four: face = GlConstants.BackRight; break;
                            case Format.Five: face = GlConstants.Front; break;
                            case Format.Six: face = GlConstants.Back; break;
                            case Format.Seven: face = GlConstants.Left; break;
                            case Format.Eight: face = GlConstants.Right; break;
                            case Format.Nine: face = GlConstants.FrontAndBack; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eDrawBufferMode");
                     }
                     int mode;
                     switch (alignment)
                     {
                            case Alignment.Left: mode = GlConstants.PointMode; break;
                            case Alignment.Center: mode = GlConstants.LineMode; break;
                            case Alignment.Right: mode = GlConstants.FillMode; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: ePolygonMode");
                     }
                     openGl.oglPolygonMode(face, mode);
              }

              /// <summary>
              /// Top makes clockwise-wound polygons front-facing; Bottom makes counter-clockwise
              /// ones front-facing.
              /// </summary>
              public void SetAlignment(Anchor anchor)
              {
                     int value;
                     switch (anchor)
                     {
                            case Anchor.Top: value = GlConstants.Clockwise; break;
                            case Anchor.Bottom: value = GlConstants.CounterClockwise; break;
                            default: throw new global::System.ApplicationException("Unknown parameter value: eFrontFaceDirection");
                     }
                     openGl.oglFrontFace(value);
              }

              public void SetEnabled(bool flag)
              {
                     // Sets the edge flag for the vertices that follow.
                     openGl.oglEdgeFlag(flag);
              }

              public void SetSize(int list, int range)
              {
                     // Deletes range display lists starting at list, undoing GetIndex.
                     openGl.oglDeleteLists(list, range);
              }
       }
}
