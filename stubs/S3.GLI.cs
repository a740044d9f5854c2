// Stands in for the host maker's OpenGL interface library (namespace S3.GLI, class OpenGLInterface), which wraps
// a Windows GL context. This stand-in draws nothing: it records every call it gets, in order, with its arguments,
// hands out display-list names, and answers its side of the auxInit challenge exchange that GlRenderer.IsActive
// performs. Only the members GlRenderer calls.
using System;
using System.Collections.Generic;

namespace S3.GLI
{
    public class OpenGLInterface
    {
        /// <summary>
        /// One recorded call: the member name and the arguments as they arrived.
        /// </summary>
        public sealed class Call
        {
            public Call(string name, object[] arguments)
            {
                Name = name;
                Arguments = arguments;
            }

            public string Name { get; private set; }

            public object[] Arguments { get; private set; }

            public override string ToString()
            {
                return Name + "(" + string.Join(", ", Array.ConvertAll(Arguments, a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
            }
        }

        private static readonly Random challenges = new Random();
        private readonly List<Call> calls = new List<Call>();
        private int? pendingChallenge;
        private int nextList = 1;

        public OpenGLInterface()
        {
            LastCreated = this;
        }

        /// <summary>
        /// The most recently created interface, so a caller that keeps its instance private can still be observed.
        /// </summary>
        public static OpenGLInterface LastCreated { get; private set; }

        /// <summary>
        /// Every call received so far, oldest first.
        /// </summary>
        public IList<Call> Calls
        {
            get { return calls.AsReadOnly(); }
        }

        private void Record(string name, params object[] arguments)
        {
            calls.Add(new Call(name, arguments));
        }

        public IntPtr ExtHDC { get; set; }

        /// <summary>
        /// Challenge exchange. A call while no challenge is open and with value 0 opens one and returns the challenge
        /// c. The next call must send Convert.ToInt32(c * 0.2091) ^ 183713840: then it returns 1, for any other value 0;
        /// either way the challenge is closed. A call with another value while no challenge is open returns 0.
        /// </summary>
        public int auxInit(ref int value)
        {
            Record("auxInit", value);
            if (pendingChallenge.HasValue)
            {
                int challenge = pendingChallenge.Value;
                pendingChallenge = null;
                int expected = Convert.ToInt32(challenge * 0.2091) ^ 183713840;
                return value == expected ? 1 : 0;
            }
            if (value != 0)
                return 0;
            int issued;
            lock (challenges)
            {
                issued = challenges.Next(1, int.MaxValue);
            }
            pendingChallenge = issued;
            return issued;
        }

        public void auxMakeCurrent() { Record("auxMakeCurrent"); }

        public void auxMakeNoneCurrent() { Record("auxMakeNoneCurrent"); }

        public void auxShutDown() { Record("auxShutDown"); }

        public void oglBegin(int mode) { Record("oglBegin", mode); }

        public void oglEnd() { Record("oglEnd"); }

        public void oglVertex3f(float x, float y, float z) { Record("oglVertex3f", x, y, z); }

        public void oglVertex3d(double x, double y, double z) { Record("oglVertex3d", x, y, z); }

        public void oglColor3f(float red, float green, float blue) { Record("oglColor3f", red, green, blue); }

        /// <summary>
        /// The GL call reads three floats from the referenced element on; managed code without unsafe code sees only
        /// the referenced element, so that one is recorded.
        /// </summary>
        public void oglColor3fv(ref float color) { Record("oglColor3fv", color); }

        public void oglPointSize(float size) { Record("oglPointSize", size); }

        public void oglSwapBuffers() { Record("oglSwapBuffers"); }

        public void oglFrustum(double left, double right, double bottom, double top, double near, double far)
        {
            Record("oglFrustum", left, right, bottom, top, near, far);
        }

        public void oglOrtho(double left, double right, double bottom, double top, double near, double far)
        {
            Record("oglOrtho", left, right, bottom, top, near, far);
        }

        public void oglLoadIdentity() { Record("oglLoadIdentity"); }

        public void oglMatrixMode(int mode) { Record("oglMatrixMode", mode); }

        public void oglRotatef(float angle, float x, float y, float z) { Record("oglRotatef", angle, x, y, z); }

        public void oglTranslatef(double x, double y, double z) { Record("oglTranslatef", x, y, z); }

        public void oglViewport(int x, int y, int width, int height) { Record("oglViewport", x, y, width, height); }

        public void oglCallList(int list) { Record("oglCallList", list); }

        public void oglClear(int mask) { Record("oglClear", mask); }

        public void oglClearColor(float red, float green, float blue, float alpha) { Record("oglClearColor", red, green, blue, alpha); }

        /// <summary>
        /// Returns the first of range consecutive unused list names (0 for a range below 1, as GL does).
        /// </summary>
        public int oglGenLists(int range)
        {
            Record("oglGenLists", range);
            if (range < 1)
                return 0;
            int first = nextList;
            nextList += range;
            return first;
        }

        public void oglNewList(int list, int mode) { Record("oglNewList", list, mode); }

        public void oglEndList() { Record("oglEndList"); }

        public void oglDeleteLists(int list, int range) { Record("oglDeleteLists", list, range); }

        public void oglEnable(int capability) { Record("oglEnable", capability); }

        public void oglShadeModel(int mode) { Record("oglShadeModel", mode); }

        public void oglFlush() { Record("oglFlush"); }

        public void oglPolygonMode(int face, int mode) { Record("oglPolygonMode", face, mode); }

        public void oglFrontFace(int mode) { Record("oglFrontFace", mode); }

        public void oglEdgeFlag(bool flag) { Record("oglEdgeFlag", flag); }

        public void fntPrintAt(ref string text, ref float x, ref float y, ref float z) { Record("fntPrintAt", text, x, y, z); }
    }
}
