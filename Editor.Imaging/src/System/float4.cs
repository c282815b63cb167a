namespace System
{

    public partial struct float4 : IFormattable
    {
        /// <summary>
        /// Every component takes the same value, so new float4(3) is (3, 3, 3, 3).
        /// </summary>
        public float4(float x)
        {
            this.x = x;
            this.y = x;
            this.z = x;
            this.w = x;
        }
        /// <summary>
        /// The last argument fills every component after it, so new float4(1, 2) is (1, 2, 2, 2)
        /// and not (1, 2, 0, 0). Callers expecting zero padding must pass all four values.
        /// </summary>
        public float4(float x, float y)
        {
            this.x = x;
            this.y = y;
            this.z = y;
            this.w = y;
        }
        /// <summary>
        /// The last argument is repeated into w, so new float4(1, 2, 3) is (1, 2, 3, 3) and not (1,
        /// 2, 3, 0).
        /// </summary>
        public float4(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = z;
        }
        public float4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
        public float4(float4 xyzw)
        {
            this.x = xyzw.x;
            this.y = xyzw.y;
            this.z = xyzw.z;
            this.w = xyzw.w;
        }
        public float4(float3 xyz, float w)
        {
            this.x = xyz.X;
            this.y = xyz.Y;
            this.z = xyz.Z;
            this.w = w;
        }
        public float4(float x, float3 yzw)
        {
            this.x = x;
            this.y = yzw.X;
            this.z = yzw.Y;
            this.w = yzw.Z;
        }
        public float4(float2 xy, float z, float w)
        {
            this.x = xy.X;
            this.y = xy.Y;
            this.z = z;
            this.w = w;
        }
        public float4(float x, float2 yz, float w)
        {
            this.x = x;
            this.y = yz.X;
            this.z = yz.Y;
            this.w = w;
        }
        public float4(float x, float y, float2 zw)
        {
            this.x = x;
            this.y = y;
            this.z = zw.X;
            this.w = zw.Y;
        }
        public float4(float2 xy, float2 zw)
        {
            this.x = xy.X;
            this.y = xy.Y;
            this.z = zw.X;
            this.w = zw.Y;
        }

        /// <summary>
        /// The value is created once and returned by copy, so changing the struct that One returns
        /// never alters s_one.
        /// </summary>
        private static readonly float4 s_one = new float4(1f, 1f, 1f, 1f);
        public static float4 One { get { return s_one; } }

        internal float x;
        internal float y;
        internal float z;
        internal float w;

        public float X { get => x; set => x = value; }
        public float Y { get => y; set => y = value; }
        public float Z { get => z; set => z = value; }
        public float W { get => w; set => w = value; }

        public float2 XX
        {
            get { return new float2(x, x); }
        }

        public float2 XY
        {
            get { return new float2(x, y); }
            set { x = value.X; y = value.Y; }
        }

        public float2 XZ
        {
            get { return new float2(x, z); }
            set { x = value.X; z = value.Y; }
        }

        public float2 XW
        {
            get { return new float2(x, w); }
            set { x = value.X; w = value.Y; }
        }

        public float2 YX
        {
            get { return new float2(y, x); }
            set { y = value.X; x = value.Y; }
        }

        public float2 YY
        {
            get { return new float2(y, y); }
        }

        public float2 YZ
        {
            get { return new float2(y, z); }
            set { y = value.X; z = value.Y; }
        }

        public float2 YW
        {
            get { return new float2(y, w); }
            set { y = value.X; w = value.Y; }
        }

        public float2 ZX
        {
            get { return new float2(z, x); }
            set { z = value.X; x = value.Y; }
        }

        public float2 ZY
        {
            get { return new float2(z, y); }
            set { z = value.X; y = value.Y; }
        }

        public float2 ZZ
        {
            get { return new float2(z, z); }
        }

        public float2 ZW
        {
            get { return new float2(z, w); }
            set { z = value.X; w = value.Y; }
        }

        public float2 WX
        {
            get { return new float2(w, x); }
            set { w = value.X; x = value.Y; }
        }

        public float2 WY
        {
            get { return new float2(w, y); }
            set { w = value.X; y = value.Y; }
        }

        public float2 WZ
        {
            get { return new float2(w, z); }
            set { w = value.X; z = value.Y; }
        }

        public float2 WW
        {
            get { return new float2(w, w); }
        }

        public float3 XXX
        {
            get { return new float3(x, x, x); }
        }

        public float3 XXY
        {
            get { return new float3(x, x, y); }
        }

        public float3 XXZ
        {
            get { return new float3(x, x, z); }
        }

        public float3 XXW
        {
            get { return new float3(x, x, w); }
        }

        public float3 XYX
        {
            get { return new float3(x, y, x); }
        }

        public float3 XYY
        {
            get { return new float3(x, y, y); }
        }

        public float3 XYZ
        {
            get { return new float3(x, y, z); }
            set { x = value.X; y = value.Y; z = value.Z; }
        }

        public float3 XYW
        {
            get { return new float3(x, y, w); }
            set { x = value.X; y = value.Y; w = value.Z; }
        }

        public float3 XZX
        {
            get { return new float3(x, z, x); }
        }

        public float3 XZY
        {
            get { return new float3(x, z, y); }
            set { x = value.X; z = value.Y; y = value.Z; }
        }

        public float3 XZZ
        {
            get { return new float3(x, z, z); }
        }

        public float3 XZW
        {
            get { return new float3(x, z, w); }
            set { x = value.X; z = value.Y; w = value.Z; }
        }

        public float3 XWX
        {
            get { return new float3(x, w, x); }
        }

        public float3 XWY
        {
            get { return new float3(x, w, y); }
            set { x = value.X; w = value.Y; y = value.Z; }
        }

        public float3 XWZ
        {
            get { return new float3(x, w, z); }
            set { x = value.X; w = value.Y; z = value.Z; }
        }

        public float3 XWW
        {
            get { return new float3(x, w, w); }
        }

        public float3 YXX
        {
            get { return new float3(y, x, x); }
        }

        public float3 YXY
        {
            get { return new float3(y, x, y); }
        }

        public float3 YXZ
        {
            get { return new float3(y, x, z); }
            set { y = value.X; x = value.Y; z = value.Z; }
        }

        public float3 YXW
        {
            get { return new float3(y, x, w); }
            set { y = value.X; x = value.Y; w = value.Z; }
        }

        public float3 YYX
        {
            get { return new float3(y, y, x); }
        }

        public float3 YYY
        {
            get { return new float3(y, y, y); }
        }

        public float3 YYZ
        {
            get { return new float3(y, y, z); }
        }

        public float3 YYW
        {
            get { return new float3(y, y, w); }
        }

        public float3 YZX
        {
            get { return new float3(y, z, x); }
            set { y = value.X; z = value.Y; x = value.Z; }
        }

        public float3 YZY
        {
            get { return new float3(y, z, y); }
        }

        public float3 YZZ
        {
            get { return new float3(y, z, z); }
        }

        public float3 YZW
        {
            get { return new float3(y, z, w); }
            set { y = value.X; z = value.Y; w = value.Z; }
        }

        public float3 YWX
        {
            get { return new float3(y, w, x); }
            set { y = value.X; w = value.Y; x = value.Z; }
        }

        public float3 YWY
        {
            get { return new float3(y, w, y); }
        }

        public float3 YWZ
        {
            get { return new float3(y, w, z); }
            set { y = value.X; w = value.Y; z = value.Z; }
        }

        public float3 YWW
        {
            get { return new float3(y, w, w); }
        }

        public float3 ZXX
        {
            get { return new float3(z, x, x); }
        }

        public float3 ZXY
        {
            get { return new float3(z, x, y); }
            set { z = value.X; x = value.Y; y = value.Z; }
        }

        public float3 ZXZ
        {
            get { return new float3(z, x, z); }
        }

        public float3 ZXW
        {
            get { return new float3(z, x, w); }
            set { z = value.X; x = value.Y; w = value.Z; }
        }

        public float3 ZYX
        {
            get { return new float3(z, y, x); }
            set { z = value.X; y = value.Y; x = value.Z; }
        }

        public float3 ZYY
        {
            get { return new float3(z, y, y); }
        }

        public float3 ZYZ
        {
            get { return new float3(z, y, z); }
        }

        public float3 ZYW
        {
            get { return new float3(z, y, w); }
            set { z = value.X; y = value.Y; w = value.Z; }
        }

        public float3 ZZX
        {
            get { return new float3(z, z, x); }
        }

        public float3 ZZY
        {
            get { return new float3(z, z, y); }
        }

        public float3 ZZZ
        {
            get { return new float3(z, z, z); }
        }

        public float3 ZZW
        {
            get { return new float3(z, z, w); }
        }

        public float3 ZWX
        {
            get { return new float3(z, w, x); }
            set { z = value.X; w = value.Y; x = value.Z; }
        }

        public float3 ZWY
        {
            get { return new float3(z, w, y); }
            set { z = value.X; w = value.Y; y = value.Z; }
        }

        public float3 ZWZ
        {
            get { return new float3(z, w, z); }
        }

        public float3 ZWW
        {
            get { return new float3(z, w, w); }
        }

        public float3 WXX
        {
            get { return new float3(w, x, x); }
        }

        public float3 WXY
        {
            get { return new float3(w, x, y); }
            set { w = value.X; x = value.Y; y = value.Z; }
        }

        public float3 WXZ
        {
            get { return new float3(w, x, z); }
            set { w = value.X; x = value.Y; z = value.Z; }
        }

        public float3 WXW
        {
            get { return new float3(w, x, w); }
        }

        public float3 WYX
        {
            get { return new float3(w, y, x); }
            set { w = value.X; y = value.Y; x = value.Z; }
        }

        public float3 WYY
        {
            get { return new float3(w, y, y); }
        }

        public float3 WYZ
        {
            get { return new float3(w, y, z); }
            set { w = value.X; y = value.Y; z = value.Z; }
        }

        public float3 WYW
        {
            get { return new float3(w, y, w); }
        }

        public float3 WZX
        {
            get { return new float3(w, z, x); }
            set { w = value.X; z = value.Y; x = value.Z; }
        }

        public float3 WZY
        {
            get { return new float3(w, z, y); }
            set { w = value.X; z = value.Y; y = value.Z; }
        }

        public float3 WZZ
        {
            get { return new float3(w, z, z); }
        }

        public float3 WZW
        {
            get { return new float3(w, z, w); }
        }

        public float3 WWX
        {
            get { return new float3(w, w, x); }
        }

        public float3 WWY
        {
            get { return new float3(w, w, y); }
        }

        public float3 WWZ
        {
            get { return new float3(w, w, z); }
        }

        public float3 WWW
        {
            get { return new float3(w, w, w); }
        }

        public float4 XXXX
        {
            get { return new float4(x, x, x, x); }
        }

        public float4 XXXY
        {
            get { return new float4(x, x, x, y); }
        }

        public float4 XXXZ
        {
            get { return new float4(x, x, x, z); }
        }

        public float4 XXXW
        {
            get { return new float4(x, x, x, w); }
        }

        public float4 XXYX
        {
            get { return new float4(x, x, y, x); }
        }

        public float4 XXYY
        {
            get { return new float4(x, x, y, y); }
        }

        public float4 XXYZ
        {
            get { return new float4(x, x, y, z); }
        }

        public float4 XXYW
        {
            get { return new float4(x, x, y, w); }
        }

        public float4 XXZX
        {
            get { return new float4(x, x, z, x); }
        }

        public float4 XXZY
        {
            get { return new float4(x, x, z, y); }
        }

        public float4 XXZZ
        {
            get { return new float4(x, x, z, z); }
        }

        public float4 XXZW
        {
            get { return new float4(x, x, z, w); }
        }

        public float4 XXWX
        {
            get { return new float4(x, x, w, x); }
        }

        public float4 XXWY
        {
            get { return new float4(x, x, w, y); }
        }

        public float4 XXWZ
        {
            get { return new float4(x, x, w, z); }
        }

        public float4 XXWW
        {
            get { return new float4(x, x, w, w); }
        }

        public float4 XYXX
        {
            get { return new float4(x, y, x, x); }
        }

        public float4 XYXY
        {
            get { return new float4(x, y, x, y); }
        }

        public float4 XYXZ
        {
            get { return new float4(x, y, x, z); }
        }

        public float4 XYXW
        {
            get { return new float4(x, y, x, w); }
        }

        public float4 XYYX
        {
            get { return new float4(x, y, y, x); }
        }

        public float4 XYYY
        {
            get { return new float4(x, y, y, y); }
        }

        public float4 XYYZ
        {
            get { return new float4(x, y, y, z); }
        }

        public float4 XYYW
        {
            get { return new float4(x, y, y, w); }
        }

        public float4 XYZX
        {
            get { return new float4(x, y, z, x); }
        }

        public float4 XYZY
        {
            get { return new float4(x, y, z, y); }
        }

        public float4 XYZZ
        {
            get { return new float4(x, y, z, z); }
        }

        public float4 XYZW
        {
            get { return new float4(x, y, z, w); }
            set { x = value.X; y = value.Y; z = value.Z; w = value.W; }
        }

        public float4 XYWX
        {
            get { return new float4(x, y, w, x); }
        }

        public float4 XYWY
        {
            get { return new float4(x, y, w, y); }
        }

        public float4 XYWZ
        {
            get { return new float4(x, y, w, z); }
            set { x = value.X; y = value.Y; w = value.Z; z = value.W; }
        }

        public float4 XYWW
        {
            get { return new float4(x, y, w, w); }
        }

        public float4 XZXX
        {
            get { return new float4(x, z, x, x); }
        }

        public float4 XZXY
        {
            get { return new float4(x, z, x, y); }
        }

        public float4 XZXZ
        {
            get { return new float4(x, z, x, z); }
        }

        public float4 XZXW
        {
            get { return new float4(x, z, x, w); }
        }

        public float4 XZYX
        {
            get { return new float4(x, z, y, x); }
        }

        public float4 XZYY
        {
            get { return new float4(x, z, y, y); }
        }

        public float4 XZYZ
        {
            get { return new float4(x, z, y, z); }
        }

        public float4 XZYW
        {
            get { return new float4(x, z, y, w); }
            set { x = value.X; z = value.Y; y = value.Z; w = value.W; }
        }

        public float4 XZZX
        {
            get { return new float4(x, z, z, x); }
        }

        public float4 XZZY
        {
            get { return new float4(x, z, z, y); }
        }

        public float4 XZZZ
        {
            get { return new float4(x, z, z, z); }
        }

        public float4 XZZW
        {
            get { return new float4(x, z, z, w); }
        }

        public float4 XZWX
        {
            get { return new float4(x, z, w, x); }
        }

        public float4 XZWY
        {
            get { return new float4(x, z, w, y); }
            set { x = value.X; z = value.Y; w = value.Z; y = value.W; }
        }

        public float4 XZWZ
        {
            get { return new float4(x, z, w, z); }
        }

        public float4 XZWW
        {
            get { return new float4(x, z, w, w); }
        }

        public float4 XWXX
        {
            get { return new float4(x, w, x, x); }
        }

        public float4 XWXY
        {
            get { return new float4(x, w, x, y); }
        }

        public float4 XWXZ
        {
            get { return new float4(x, w, x, z); }
        }

        public float4 XWXW
        {
            get { return new float4(x, w, x, w); }
        }

        public float4 XWYX
        {
            get { return new float4(x, w, y, x); }
        }

        public float4 XWYY
        {
            get { return new float4(x, w, y, y); }
        }

        public float4 XWYZ
        {
            get { return new float4(x, w, y, z); }
            set { x = value.X; w = value.Y; y = value.Z; z = value.W; }
        }

        public float4 XWYW
        {
            get { return new float4(x, w, y, w); }
        }

        public float4 XWZX
        {
            get { return new float4(x, w, z, x); }
        }

        public float4 XWZY
        {
            get { return new float4(x, w, z, y); }
            set { x = value.X; w = value.Y; z = value.Z; y = value.W; }
        }

        public float4 XWZZ
        {
            get { return new float4(x, w, z, z); }
        }

        public float4 XWZW
        {
            get { return new float4(x, w, z, w); }
        }

        public float4 XWWX
        {
            get { return new float4(x, w, w, x); }
        }

        public float4 XWWY
        {
            get { return new float4(x, w, w, y); }
        }

        public float4 XWWZ
        {
            get { return new float4(x, w, w, z); }
        }

        public float4 XWWW
        {
            get { return new float4(x, w, w, w); }
        }

        public float4 YXXX
        {
            get { return new float4(y, x, x, x); }
        }

        public float4 YXXY
        {
            get { return new float4(y, x, x, y); }
        }

        public float4 YXXZ
        {
            get { return new float4(y, x, x, z); }
        }

        public float4 YXXW
        {
            get { return new float4(y, x, x, w); }
        }

        public float4 YXYX
        {
            get { return new float4(y, x, y, x); }
        }

        public float4 YXYY
        {
            get { return new float4(y, x, y, y); }
        }

        public float4 YXYZ
        {
            get { return new float4(y, x, y, z); }
        }

        public float4 YXYW
        {
            get { return new float4(y, x, y, w); }
        }

        public float4 YXZX
        {
            get { return new float4(y, x, z, x); }
        }

        public float4 YXZY
        {
            get { return new float4(y, x, z, y); }
        }

        public float4 YXZZ
        {
            get { return new float4(y, x, z, z); }
        }

        public float4 YXZW
        {
            get { return new float4(y, x, z, w); }
            set { y = value.X; x = value.Y; z = value.Z; w = value.W; }
        }

        public float4 YXWX
        {
            get { return new float4(y, x, w, x); }
        }

        public float4 YXWY
        {
            get { return new float4(y, x, w, y); }
        }

        public float4 YXWZ
        {
            get { return new float4(y, x, w, z); }
            set { y = value.X; x = value.Y; w = value.Z; z = value.W; }
        }

        public float4 YXWW
        {
            get { return new float4(y, x, w, w); }
        }

        public float4 YYXX
        {
            get { return new float4(y, y, x, x); }
        }

        public float4 YYXY
        {
            get { return new float4(y, y, x, y); }
        }

        public float4 YYXZ
        {
            get { return new float4(y, y, x, z); }
        }

        public float4 YYXW
        {
            get { return new float4(y, y, x, w); }
        }

        public float4 YYYX
        {
            get { return new float4(y, y, y, x); }
        }

        public float4 YYYY
        {
            get { return new float4(y, y, y, y); }
        }

        public float4 YYYZ
        {
            get { return new float4(y, y, y, z); }
        }

        public float4 YYYW
        {
            get { return new float4(y, y, y, w); }
        }

        public float4 YYZX
        {
            get { return new float4(y, y, z, x); }
        }

        public float4 YYZY
        {
            get { return new float4(y, y, z, y); }
        }

        public float4 YYZZ
        {
            get { return new float4(y, y, z, z); }
        }

        public float4 YYZW
        {
            get { return new float4(y, y, z, w); }
        }

        public float4 YYWX
        {
            get { return new float4(y, y, w, x); }
        }

        public float4 YYWY
        {
            get { return new float4(y, y, w, y); }
        }

        public float4 YYWZ
        {
            get { return new float4(y, y, w, z); }
        }

        public float4 YYWW
        {
            get { return new float4(y, y, w, w); }
        }

        public float4 YZXX
        {
            get { return new float4(y, z, x, x); }
        }

        public float4 YZXY
        {
            get { return new float4(y, z, x, y); }
        }

        public float4 YZXZ
        {
            get { return new float4(y, z, x, z); }
        }

        public float4 YZXW
        {
            get { return new float4(y, z, x, w); }
            set { y = value.X; z = value.Y; x = value.Z; w = value.W; }
        }

        public float4 YZYX
        {
            get { return new float4(y, z, y, x); }
        }

        public float4 YZYY
        {
            get { return new float4(y, z, y, y); }
        }

        public float4 YZYZ
        {
            get { return new float4(y, z, y, z); }
        }

        public float4 YZYW
        {
            get { return new float4(y, z, y, w); }
        }

        public float4 YZZX
        {
            get { return new float4(y, z, z, x); }
        }

        public float4 YZZY
        {
            get { return new float4(y, z, z, y); }
        }

        public float4 YZZZ
        {
            get { return new float4(y, z, z, z); }
        }

        public float4 YZZW
        {
            get { return new float4(y, z, z, w); }
        }

        public float4 YZWX
        {
            get { return new float4(y, z, w, x); }
            set { y = value.X; z = value.Y; w = value.Z; x = value.W; }
        }

        public float4 YZWY
        {
            get { return new float4(y, z, w, y); }
        }

        public float4 YZWZ
        {
            get { return new float4(y, z, w, z); }
        }

        public float4 YZWW
        {
            get { return new float4(y, z, w, w); }
        }

        public float4 YWXX
        {
            get { return new float4(y, w, x, x); }
        }

        public float4 YWXY
        {
            get { return new float4(y, w, x, y); }
        }

        public float4 YWXZ
        {
            get { return new float4(y, w, x, z); }
            set { y = value.X; w = value.Y; x = value.Z; z = value.W; }
        }

        public float4 YWXW
        {
            get { return new float4(y, w, x, w); }
        }

        public float4 YWYX
        {
            get { return new float4(y, w, y, x); }
        }

        public float4 YWYY
        {
            get { return new float4(y, w, y, y); }
        }

        public float4 YWYZ
        {
            get { return new float4(y, w, y, z); }
        }

        public float4 YWYW
        {
            get { return new float4(y, w, y, w); }
        }

        public float4 YWZX
        {
            get { return new float4(y, w, z, x); }
            set { y = value.X; w = value.Y; z = value.Z; x = value.W; }
        }

        public float4 YWZY
        {
            get { return new float4(y, w, z, y); }
        }

        public float4 YWZZ
        {
            get { return new float4(y, w, z, z); }
        }

        public float4 YWZW
        {
            get { return new float4(y, w, z, w); }
        }

        public float4 YWWX
        {
            get { return new float4(y, w, w, x); }
        }

        public float4 YWWY
        {
            get { return new float4(y, w, w, y); }
        }

        public float4 YWWZ
        {
            get { return new float4(y, w, w, z); }
        }

        public float4 YWWW
        {
            get { return new float4(y, w, w, w); }
        }

        public float4 ZXXX
        {
            get { return new float4(z, x, x, x); }
        }

        public float4 ZXXY
        {
            get { return new float4(z, x, x, y); }
        }

        public float4 ZXXZ
        {
            get { return new float4(z, x, x, z); }
        }

        public float4 ZXXW
        {
            get { return new float4(z, x, x, w); }
        }

        public float4 ZXYX
        {
            get { return new float4(z, x, y, x); }
        }

        public float4 ZXYY
        {
            get { return new float4(z, x, y, y); }
        }

        public float4 ZXYZ
        {
            get { return new float4(z, x, y, z); }
        }

        public float4 ZXYW
        {
            get { return new float4(z, x, y, w); }
            set { z = value.X; x = value.Y; y = value.Z; w = value.W; }
        }

        public float4 ZXZX
        {
            get { return new float4(z, x, z, x); }
        }

        public float4 ZXZY
        {
            get { return new float4(z, x, z, y); }
        }

        public float4 ZXZZ
        {
            get { return new float4(z, x, z, z); }
        }

        public float4 ZXZW
        {
            get { return new float4(z, x, z, w); }
        }

        public float4 ZXWX
        {
            get { return new float4(z, x, w, x); }
        }

        public float4 ZXWY
        {
            get { return new float4(z, x, w, y); }
            set { z = value.X; x = value.Y; w = value.Z; y = value.W; }
        }

        public float4 ZXWZ
        {
            get { return new float4(z, x, w, z); }
        }

        public float4 ZXWW
        {
            get { return new float4(z, x, w, w); }
        }

        public float4 ZYXX
        {
            get { return new float4(z, y, x, x); }
        }

        public float4 ZYXY
        {
            get { return new float4(z, y, x, y); }
        }

        public float4 ZYXZ
        {
            get { return new float4(z, y, x, z); }
        }

        public float4 ZYXW
        {
            get { return new float4(z, y, x, w); }
            set { z = value.X; y = value.Y; x = value.Z; w = value.W; }
        }

        public float4 ZYYX
        {
            get { return new float4(z, y, y, x); }
        }

        public float4 ZYYY
        {
            get { return new float4(z, y, y, y); }
        }

        public float4 ZYYZ
        {
            get { return new float4(z, y, y, z); }
        }

        public float4 ZYYW
        {
            get { return new float4(z, y, y, w); }
        }

        public float4 ZYZX
        {
            get { return new float4(z, y, z, x); }
        }

        public float4 ZYZY
        {
            get { return new float4(z, y, z, y); }
        }

        public float4 ZYZZ
        {
            get { return new float4(z, y, z, z); }
        }

        public float4 ZYZW
        {
            get { return new float4(z, y, z, w); }
        }

        public float4 ZYWX
        {
            get { return new float4(z, y, w, x); }
            set { z = value.X; y = value.Y; w = value.Z; x = value.W; }
        }

        public float4 ZYWY
        {
            get { return new float4(z, y, w, y); }
        }

        public float4 ZYWZ
        {
            get { return new float4(z, y, w, z); }
        }

        public float4 ZYWW
        {
            get { return new float4(z, y, w, w); }
        }

        public float4 ZZXX
        {
            get { return new float4(z, z, x, x); }
        }

        public float4 ZZXY
        {
            get { return new float4(z, z, x, y); }
        }

        public float4 ZZXZ
        {
            get { return new float4(z, z, x, z); }
        }

        public float4 ZZXW
        {
            get { return new float4(z, z, x, w); }
        }

        public float4 ZZYX
        {
            get { return new float4(z, z, y, x); }
        }

        public float4 ZZYY
        {
            get { return new float4(z, z, y, y); }
        }

        public float4 ZZYZ
        {
            get { return new float4(z, z, y, z); }
        }

        public float4 ZZYW
        {
            get { return new float4(z, z, y, w); }
        }

        public float4 ZZZX
        {
            get { return new float4(z, z, z, x); }
        }

        public float4 ZZZY
        {
            get { return new float4(z, z, z, y); }
        }

        public float4 ZZZZ
        {
            get { return new float4(z, z, z, z); }
        }

        public float4 ZZZW
        {
            get { return new float4(z, z, z, w); }
        }

        public float4 ZZWX
        {
            get { return new float4(z, z, w, x); }
        }

        public float4 ZZWY
        {
            get { return new float4(z, z, w, y); }
        }

        public float4 ZZWZ
        {
            get { return new float4(z, z, w, z); }
        }

        public float4 ZZWW
        {
            get { return new float4(z, z, w, w); }
        }

        public float4 ZWXX
        {
            get { return new float4(z, w, x, x); }
        }

        public float4 ZWXY
        {
            get { return new float4(z, w, x, y); }
            set { z = value.X; w = value.Y; x = value.Z; y = value.W; }
        }

        public float4 ZWXZ
        {
            get { return new float4(z, w, x, z); }
        }

        public float4 ZWXW
        {
            get { return new float4(z, w, x, w); }
        }

        public float4 ZWYX
        {
            get { return new float4(z, w, y, x); }
            set { z = value.X; w = value.Y; y = value.Z; x = value.W; }
        }

        public float4 ZWYY
        {
            get { return new float4(z, w, y, y); }
        }

        public float4 ZWYZ
        {
            get { return new float4(z, w, y, z); }
        }

        public float4 ZWYW
        {
            get { return new float4(z, w, y, w); }
        }

        public float4 ZWZX
        {
            get { return new float4(z, w, z, x); }
        }

        public float4 ZWZY
        {
            get { return new float4(z, w, z, y); }
        }

        public float4 ZWZZ
        {
            get { return new float4(z, w, z, z); }
        }

        public float4 ZWZW
        {
            get { return new float4(z, w, z, w); }
        }

        public float4 ZWWX
        {
            get { return new float4(z, w, w, x); }
        }

        public float4 ZWWY
        {
            get { return new float4(z, w, w, y); }
        }

        public float4 ZWWZ
        {
            get { return new float4(z, w, w, z); }
        }

        public float4 ZWWW
        {
            get { return new float4(z, w, w, w); }
        }

        public float4 WXXX
        {
            get { return new float4(w, x, x, x); }
        }

        public float4 WXXY
        {
            get { return new float4(w, x, x, y); }
        }

        public float4 WXXZ
        {
            get { return new float4(w, x, x, z); }
        }

        public float4 WXXW
        {
            get { return new float4(w, x, x, w); }
        }

        public float4 WXYX
        {
            get { return new float4(w, x, y, x); }
        }

        public float4 WXYY
        {
            get { return new float4(w, x, y, y); }
        }

        public float4 WXYZ
        {
            get { return new float4(w, x, y, z); }
            set { w = value.X; x = value.Y; y = value.Z; z = value.W; }
        }

        public float4 WXYW
        {
            get { return new float4(w, x, y, w); }
        }

        public float4 WXZX
        {
            get { return new float4(w, x, z, x); }
        }

        public float4 WXZY
        {
            get { return new float4(w, x, z, y); }
            set { w = value.X; x = value.Y; z = value.Z; y = value.W; }
        }

        public float4 WXZZ
        {
            get { return new float4(w, x, z, z); }
        }

        public float4 WXZW
        {
            get { return new float4(w, x, z, w); }
        }

        public float4 WXWX
        {
            get { return new float4(w, x, w, x); }
        }

        public float4 WXWY
        {
            get { return new float4(w, x, w, y); }
        }

        public float4 WXWZ
        {
            get { return new float4(w, x, w, z); }
        }

        public float4 WXWW
        {
            get { return new float4(w, x, w, w); }
        }

        public float4 WYXX
        {
            get { return new float4(w, y, x, x); }
        }

        public float4 WYXY
        {
            get { return new float4(w, y, x, y); }
        }

        public float4 WYXZ
        {
            get { return new float4(w, y, x, z); }
            set { w = value.X; y = value.Y; x = value.Z; z = value.W; }
        }

        public float4 WYXW
        {
            get { return new float4(w, y, x, w); }
        }

        public float4 WYYX
        {
            get { return new float4(w, y, y, x); }
        }

        public float4 WYYY
        {
            get { return new float4(w, y, y, y); }
        }

        public float4 WYYZ
        {
            get { return new float4(w, y, y, z); }
        }

        public float4 WYYW
        {
            get { return new float4(w, y, y, w); }
        }

        public float4 WYZX
        {
            get { return new float4(w, y, z, x); }
            set { w = value.X; y = value.Y; z = value.Z; x = value.W; }
        }

        public float4 WYZY
        {
            get { return new float4(w, y, z, y); }
        }

        public float4 WYZZ
        {
            get { return new float4(w, y, z, z); }
        }

        public float4 WYZW
        {
            get { return new float4(w, y, z, w); }
        }

        public float4 WYWX
        {
            get { return new float4(w, y, w, x); }
        }

        public float4 WYWY
        {
            get { return new float4(w, y, w, y); }
        }

        public float4 WYWZ
        {
            get { return new float4(w, y, w, z); }
        }

        public float4 WYWW
        {
            get { return new float4(w, y, w, w); }
        }

        public float4 WZXX
        {
            get { return new float4(w, z, x, x); }
        }

        public float4 WZXY
        {
            get { return new float4(w, z, x, y); }
            set { w = value.X; z = value.Y; x = value.Z; y = value.W; }
        }

        public float4 WZXZ
        {
            get { return new float4(w, z, x, z); }
        }

        public float4 WZXW
        {
            get { return new float4(w, z, x, w); }
        }

        public float4 WZYX
        {
            get { return new float4(w, z, y, x); }
            set { w = value.X; z = value.Y; y = value.Z; x = value.W; }
        }

        public float4 WZYY
        {
            get { return new float4(w, z, y, y); }
        }

        public float4 WZYZ
        {
            get { return new float4(w, z, y, z); }
        }

        public float4 WZYW
        {
            get { return new float4(w, z, y, w); }
        }

        public float4 WZZX
        {
            get { return new float4(w, z, z, x); }
        }

        public float4 WZZY
        {
            get { return new float4(w, z, z, y); }
        }

        public float4 WZZZ
        {
            get { return new float4(w, z, z, z); }
        }

        public float4 WZZW
        {
            get { return new float4(w, z, z, w); }
        }

        public float4 WZWX
        {
            get { return new float4(w, z, w, x); }
        }

        public float4 WZWY
        {
            get { return new float4(w, z, w, y); }
        }

        public float4 WZWZ
        {
            get { return new float4(w, z, w, z); }
        }

        public float4 WZWW
        {
            get { return new float4(w, z, w, w); }
        }

        public float4 WWXX
        {
            get { return new float4(w, w, x, x); }
        }

        public float4 WWXY
        {
            get { return new float4(w, w, x, y); }
        }

        public float4 WWXZ
        {
            get { return new float4(w, w, x, z); }
        }

        public float4 WWXW
        {
            get { return new float4(w, w, x, w); }
        }

        public float4 WWYX
        {
            get { return new float4(w, w, y, x); }
        }

        public float4 WWYY
        {
            get { return new float4(w, w, y, y); }
        }

        public float4 WWYZ
        {
            get { return new float4(w, w, y, z); }
        }

        public float4 WWYW
        {
            get { return new float4(w, w, y, w); }
        }

        public float4 WWZX
        {
            get { return new float4(w, w, z, x); }
        }

        public float4 WWZY
        {
            get { return new float4(w, w, z, y); }
        }

        public float4 WWZZ
        {
            get { return new float4(w, w, z, z); }
        }

        public float4 WWZW
        {
            get { return new float4(w, w, z, w); }
        }

        public float4 WWWX
        {
            get { return new float4(w, w, w, x); }
        }

        public float4 WWWY
        {
            get { return new float4(w, w, w, y); }
        }

        public float4 WWWZ
        {
            get { return new float4(w, w, w, z); }
        }

        public float4 WWWW
        {
            // Swizzles that repeat a component, such as XX or WWWW, have only a getter, because a
            // setter would have to write one field twice. Every swizzle whose components are all
            // distinct has a setter that writes value.X into the first named field, value.Y into
            // the second, and so on. For example, setting WZYX to (1, 2, 3, 4) leaves w = 1, z =
            // 2, y = 3 and x = 4.
            get { return new float4(w, w, w, w); }
        }

        /// <summary>Returns a new vector, with a positive sign on each component.</summary>
        /// <param name="vector">A vector.</param>
        /// <returns>A new vector equal to the original vector.</returns>
        public static float4 operator +(float4 vector)
        {
            // This returns a copy, so the caller can change the result without affecting the
            // operand.
            return new float4(vector.x, vector.y, vector.z, vector.w);
        }

        /// <summary>Returns a new vector, with a <see langword="negative" /> sign on each component.</summary>
        /// <param name="vector">A vector.</param>
        /// <returns>A new vector whose components have a <see langword="negative" /> sign.</returns>
        public static float4 operator -(float4 vector)
        {
            return new float4(-vector.x, -vector.y, -vector.z, -vector.w);
        }

        /// <summary>Adds vector1 to vector2 componentwise and returns the result.</summary>
        /// <param name="vector1">The first vector.</param>
        /// <param name="vector2">The second vector.</param>
        /// <returns>A new vector equal to the sum of the two vectors.</returns>
        public static float4 operator +(float4 vector1, float4 vector2)
        {
            return new float4(vector1.x + vector2.x, vector1.y + vector2.y, vector1.z + vector2.z, vector1.w + vector2.w);
        }

        /// <summary>Subtracts vector2 from vector1 componentwise and returns the result.</summary>
        /// <param name="vector1">The first vector.</param>
        /// <param name="vector2">The second vector.</param>
        /// <returns>A new vector equal to the of the subtraction of the two vectors.</returns>
        public static float4 operator -(float4 vector1, float4 vector2)
        {
            return new float4(vector1.x - vector2.x, vector1.y - vector2.y, vector1.z - vector2.z, vector1.w - vector2.w);
        }

        /// <summary>Multiplies two vectors together componentwise and returns the result.</summary>
        /// <param name="vector1">The first vector.</param>
        /// <param name="vector2">The second vector.</param>
        /// <returns>A new vector equal to the componentwise product of the two vectors.</returns>
        public static float4 operator *(float4 vector1, float4 vector2)
        {
            return new float4(vector1.x * vector2.x, vector1.y * vector2.y, vector1.z * vector2.z, vector1.w * vector2.w);
        }

        /// <summary>Divides vector1 by vector2 componentwise and returns the result.</summary>
        /// <param name="vector1">The vector that will be divided by vector2 componentwise.</param>
        /// <param name="vector2">The vector that will divide vector1 componentwise.</param>
        /// <returns>A vector equal to vector1 divided by vector2 componentwise.</returns>
        public static float4 operator /(float4 vector1, float4 vector2)
        {
            // Float division never throws. Dividing by zero gives infinity, or NaN for 0 / 0.
            return new float4(vector1.x / vector2.x, vector1.y / vector2.y, vector1.z / vector2.z, vector1.w / vector2.w);
        }

        /// <summary>Adds a scalar to each component of the vector and returns the result.</summary>
        /// <param name="vector">The vector that the scalar will be added to.</param>
        /// <param name="scalar">The scalar that will be added to the vector.</param>
        /// <returns>A new vector equal to the vector plus the scalar.</returns>
        public static float4 operator +(float4 vector, float scalar)
        {
            return new float4(vector.x + scalar, vector.y + scalar, vector.z + scalar, vector.w + scalar);
        }

        /// <summary>Subtracts a scalar sfrom a vector and returns the result.</summary>
        /// <param name="vector">The vector.</param>
        /// <param name="scalar">The scalar.</param>
        /// <returns>A new vector equal to the vector minus the scalar.</returns>
        public static float4 operator -(float4 vector, float scalar)
        {
            return new float4(vector.x - scalar, vector.y - scalar, vector.z - scalar, vector.w - scalar);
        }

        /// <summary>Multiplies a vector by the given scalar value.</summary>
        /// <param name="vector">The vector that will be multiplied by the scalar.</param>
        /// <param name="scalar">The scalar value that will multiply the vector.</param>
        /// <returns>A new vector equal to the vector multiplied by the scalar.</returns>
        public static float4 operator *(float4 vector, float scalar)
        {
            return new float4(vector.x * scalar, vector.y * scalar, vector.z * scalar, vector.w * scalar);
        }

        /// <summary>Divides the vector componentwise by the scalar and returns the result.</summary>
        /// <param name="vector">The vector that will be divided by the scalar.</param>
        /// <param name="scalar">The scalar that will divide the vector.</param>
        /// <returns>A new vector equal to the vector divided by the scalar.</returns>
        public static float4 operator /(float4 vector, float scalar)
        {
            // Dividing by a zero scalar makes every component infinity, or NaN where the component
            // is also 0.
            return new float4(vector.x / scalar, vector.y / scalar, vector.z / scalar, vector.w / scalar);
        }

        /// <summary>Adds a scalar to vector1 completely.</summary>
        /// <param name="scalar">The value vector is to have added to it.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>A new vector with each component the sum of the scalar and the corresponding vector component.</returns>
        public static float4 operator +(float scalar, float4 vector)
        {
            return new float4(scalar + vector.x, scalar + vector.y, scalar + vector.z, scalar + vector.w);
        }

        /// <summary>Subtracts a vector completely from a scalar.</summary>
        /// <param name="scalar">The value vector is to have subtracted from it.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>A new vector with each component the subtraction from scalar to the corresponding vector component.</returns>
        public static float4 operator -(float scalar, float4 vector)
        {
            return new float4(scalar - vector.x, scalar - vector.y, scalar - vector.z, scalar - vector.w);
        }

        /// <summary>Multiplies a scalar by a vector.</summary>
        /// <param name="scalar">The scalar.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>A new vector equal to the product of the two parameters.</returns>
        public static float4 operator *(float scalar, float4 vector)
        {
            return new float4(scalar * vector.x, scalar * vector.y, scalar * vector.z, scalar * vector.w);
        }

        /// <summary>Divides the scalar by the vector componentwise and returns the result.</summary>
        /// <param name="scalar">The scalar that will be divided by the vector componentwise.</param>
        /// <param name="vector">The vector that will divide the scalar componentwise.</param>
        /// <returns>A new vector equal to scalar divided by vector componentwise.</returns>
        public static float4 operator /(float scalar, float4 vector)
        {
            // A zero component in the vector gives infinity in that position and does not throw.
            return new float4(scalar / vector.x, scalar / vector.y, scalar / vector.z, scalar / vector.w);
        }

        /// <summary>Returns a vector that contains the lowest value from each matching pair of components.</summary>
        /// <param name="vector2">The second vector.</param>
        /// <returns>The minimized vector.</returns>
        public float4 Min(float4 vector2)
        {
            // When either component is NaN, the comparison is false and vector2's component is
            // taken. This makes the result depend on argument order: Min(NaN) on a finite vector
            // gives NaN, while a NaN vector gives the argument back.
            return new float4(x < vector2.x ? x : vector2.x, y < vector2.y ? y : vector2.y, z < vector2.z ? z : vector2.z, w < vector2.w ? w : vector2.w);
        }

        /// <summary>Returns a vector that contains the lower of each component and the scalar.</summary>
        /// <param name="scalar">The scalar.</param>
        /// <returns>The minimized vector.</returns>
        public float4 Min(float scalar)
        {
            // The same NaN rule applies: a NaN in this vector is replaced by the scalar, and a NaN
            // scalar replaces every component.
            return new float4(x < scalar ? x : scalar, y < scalar ? y : scalar, z < scalar ? z : scalar, w < scalar ? w : scalar);
        }

        /// <summary>Returns a vector that contains the highest value from each matching pair of components.</summary>
        /// <param name="vector2">The second vector.</param>
        /// <returns>The maximized vector.</returns>
        public float4 Max(float4 vector2)
        {
            // When either component is NaN, vector2's component is chosen, as in Min.
            return new float4(x > vector2.x ? x : vector2.x, y > vector2.y ? y : vector2.y, z > vector2.z ? z : vector2.z, w > vector2.w ? w : vector2.w);
        }

        /// <summary>Returns a vector that contains the higher of each component and the scalar.</summary>
        /// <param name="scalar">The scalar.</param>
        /// <returns>The maximized vector.</returns>
        public float4 Max(float scalar)
        {
            // A NaN component is replaced by the scalar, and a NaN scalar replaces every
            // component.
            return new float4(x > scalar ? x : scalar, y > scalar ? y : scalar, z > scalar ? z : scalar, w > scalar ? w : scalar);
        }

        /// <summary>Adds two vectors together and returns the result.</summary>
        /// <param name="vector2">The second vector.</param>
        /// <returns>The summed vector.</returns>
        public float4 Add(float4 vector2)
        {
            return new float4(x + vector2.x, y + vector2.y, z + vector2.z, w + vector2.w);
        }

        /// <summary>Adds a scalar to each component of the vector and returns the result.</summary>
        /// <param name="scalar">The scalar to add to the vector.</param>
        /// <returns>The summed vector.</returns>
        public float4 Add(float scalar)
        {
            return new float4(x + scalar, y + scalar, z + scalar, w + scalar);
        }

        /// <summary>Subtracts a vector from a vector.</summary>
        /// <param name="vector2">The vector to subtract from this vector.</param>
        /// <returns>The subtracted vector.</returns>
        public float4 Subtract(float4 vector2)
        {
            return new float4(x - vector2.x, y - vector2.y, z - vector2.z, w - vector2.w);
        }

        /// <summary>Subtracts a scalar from each component of the vector.</summary>
        /// <param name="scalar">The scalar to subtract from the vector.</param>
        /// <returns>A new vector with the subtracted values.</returns>
        public float4 Subtract(float scalar)
        {
            return new float4(x - scalar, y - scalar, z - scalar, w - scalar);
        }

        public float4 Multiply(float4 vector2)
        {
            return new float4(x * vector2.x, y * vector2.y, z * vector2.z, w * vector2.w);
        }

        public float4 Multiply(float scalar)
        {
            return new float4(x * scalar, y * scalar, z * scalar, w * scalar);
        }

        public float4 Divide(float4 vector2)
        {
            return new float4(x / vector2.x, y / vector2.y, z / vector2.z, w / vector2.w);
        }

        public float4 Divide(float scalar)
        {
            return new float4(x / scalar, y / scalar, z / scalar, w / scalar);
        }

        /// <summary>Computes (this * vector2) + vector3.</summary>
        /// <param name="vector2">Vector 2.</param>
        /// <param name="vector3">Vector 3.</param>
        /// <returns>Result of this * vector2 + vector3.</returns>
        public float4 MultiplyAdd(float4 vector2, float4 vector3)
        {
            // This is two separate float operations, a rounded multiply followed by a rounded add,
            // and not a fused multiply-add, so results can differ slightly from
            // Math.FusedMultiplyAdd.
            return new float4(x * vector2.x + vector3.x, y * vector2.y + vector3.y, z * vector2.z + vector3.z, w * vector2.w + vector3.w);
        }

        /// <summary>Computes (this * vector2) + scalar3.</summary>
        /// <param name="vector2">Vector 2.</param>
        /// <param name="scalar3">Scalar 3.</param>
        /// <returns>Result of this * vector2 + scalar3.</returns>
        public float4 MultiplyAdd(float4 vector2, float scalar3)
        {
            return new float4(x * vector2.x + scalar3, y * vector2.y + scalar3, z * vector2.z + scalar3, w * vector2.w + scalar3);
        }

        /// <summary>Computes (this * scalar2) + vector3.</summary>
        /// <param name="scalar2">Scalar 2.</param>
        /// <param name="vector3">Vector 3.</param>
        /// <returns>Result of this * scalar2 + vector3.</returns>
        public float4 MultiplyAdd(float scalar2, float4 vector3)
        {
            return new float4(x * scalar2 + vector3.x, y * scalar2 + vector3.y, z * scalar2 + vector3.z, w * scalar2 + vector3.w);
        }

        /// <summary>Computes (this * scalar2) + scalar3.</summary>
        /// <param name="scalar2">Scalar 2.</param>
        /// <param name="scalar3">Scalar 3.</param>
        /// <returns>Result of this * scalar2 + scalar3.</returns>
        public float4 MultiplyAdd(float scalar2, float scalar3)
        {
            return new float4(x * scalar2 + scalar3, y * scalar2 + scalar3, z * scalar2 + scalar3, w * scalar2 + scalar3);
        }

        /// <summary>Computes the squared length of the vector.</summary>
        /// <returns>The squared length.</returns>
        public float LengthSquared()
        {
            // The squares are summed in double and rounded to float once at the end. This keeps
            // large components from overflowing in the middle of the sum and cuts rounding error,
            // though a result above float.MaxValue still becomes infinity.
            return (float)((double)x * x + (double)y * y + (double)z * z + (double)w * w);
        }

        /// <summary>Computes the mean absolute value of the first three components.</summary>
        /// <returns>The mean absolute value of the X, Y and Z components.</returns>
        public float Norm1()
        {
            // W is not included. The constant is the float value of one third written as a double,
            // and the sum is scaled by it. For example, (3, -6, 9, 100) gives (3 + 6 + 9) / 3 = 6.
            return (float)(0.333333343267441 * ((double)Math.Abs(x) + (double)Math.Abs(y) + Math.Abs(z)));
        }

        /// <summary>Negates the vector.</summary>
        /// <returns>The negated vector.</returns>
        public float4 Negate()
        {
            return new float4(-x, -y, -z, -w);
        }

        /// <summary>Computes the absolute value of a vector.</summary>
        /// <returns>The absolute value of the vector.</returns>
        public float4 Abs()
        {
            return new float4(Math.Abs(x), Math.Abs(y), Math.Abs(z), Math.Abs(w));
        }

        /// <summary>Computes the arccosine of every component of a vector.</summary>
        /// <returns>A vector containing the arccosine of each component.</returns>
        public float4 Acos()
        {
            // Inputs outside -1..1 give NaN.
            return new float4((float)Math.Acos(x), (float)Math.Acos(y), (float)Math.Acos(z), (float)Math.Acos(w));
        }

        /// <summary>Computes the arcsine of every component of a vector.</summary>
        /// <returns>A vector containing the arcsine of each component.</returns>
        public float4 Asin()
        {
            // Inputs outside -1..1 give NaN.
            return new float4((float)Math.Asin(x), (float)Math.Asin(y), (float)Math.Asin(z), (float)Math.Asin(w));
        }

        /// <summary>Computes the arctangent of every component of a vector.</summary>
        /// <returns>A vector containing the arctangent of each component.</returns>
        public float4 Atan()
        {
            return new float4((float)Math.Atan(x), (float)Math.Atan(y), (float)Math.Atan(z), (float)Math.Atan(w));
        }

        /// <summary>Computes the arctangent of the two vectors using the two coordinates of each component to determine the quadrant.</summary>
        /// <param name="x">Vector with the X-coordinates.</param>
        /// <returns>A vector containing the the arctangent of the two vectors.</returns>
        public float4 Atan2(float4 x)
        {
            // The parameter x shadows the field. Here this.x is the y-coordinate passed first to
            // Math.Atan2, and the argument's components are the x-coordinates. Results are in
            // radians, from -π to π.
            return new float4((float)Math.Atan2(this.x, x.x), (float)Math.Atan2(this.y, x.y), (float)Math.Atan2(this.z, x.z), (float)Math.Atan2(this.w, x.w));
        }

        /// <summary>Computes the arctangent of the two vectors using the two coordinates of each component to determine the quadrant.</summary>
        /// <param name="x">Vector with the X-coordinate.</param>
        /// <returns>A vector containing the the arctangent of the two vectors.</returns>
        public float4 Atan2(float x)
        {
            // The parameter x shadows the field. Each of this vector's components is used as the
            // y-coordinate against the same x.
            return new float4((float)Math.Atan2(this.x, x), (float)Math.Atan2(this.y, x), (float)Math.Atan2(this.z, x), (float)Math.Atan2(this.w, x));
        }

        /// <summary>Computes the ceiling value of every component in the vector.</summary>
        /// <returns>A vector containing the ceiling of each component in the vector.</returns>
        public float4 Ceiling()
        {
            return new float4((float)Math.Ceiling(x), (float)Math.Ceiling(y), (float)Math.Ceiling(z), (float)Math.Ceiling(w));
        }

        /// <summary>Computes the cosine of every component in the vector.</summary>
        /// <returns>A vector containing the cosine of each component in the vector.</returns>
        public float4 Cos()
        {
            return new float4((float)Math.Cos(x), (float)Math.Cos(y), (float)Math.Cos(z), (float)Math.Cos(w));
        }

        /// <summary>Computes the hyperbolic cosine of every component in the vector.</summary>
        /// <returns>A vector containing the hyperbolic cosine of each component in the vector.</returns>
        public float4 Cosh()
        {
            // Large magnitudes overflow to infinity after narrowing to float.
            return new float4((float)Math.Cosh(x), (float)Math.Cosh(y), (float)Math.Cosh(z), (float)Math.Cosh(w));
        }

        /// <summary>Computes e raised to the power of every component in the vector.</summary>
        /// <returns>A vector containing e raised to the power of each component in the vector.</returns>
        public float4 Exp()
        {
            // Exponents above roughly 88 overflow float and become infinity after narrowing.
            return new float4((float)Math.Exp(x), (float)Math.Exp(y), (float)Math.Exp(z), (float)Math.Exp(w));
        }

        /// <summary>Computes the floor of every component in the vector.</summary>
        /// <returns>A vector containing the floor of each component in the vector.</returns>
        public float4 Floor()
        {
            return new float4((float)Math.Floor(x), (float)Math.Floor(y), (float)Math.Floor(z), (float)Math.Floor(w));
        }

        /// <summary>Computes the natural logarithm of every component in the vector.</summary>
        /// <returns>A vector containing the natural logarithm of each component in the vector.</returns>
        public float4 Log()
        {
            // A component of 0 gives negative infinity, and a negative component gives NaN.
            return new float4((float)Math.Log(x), (float)Math.Log(y), (float)Math.Log(z), (float)Math.Log(w));
        }

        /// <summary>Computes the logarithm of every vector component with respect to its new base.</summary>
        /// <param name="newBase">The new base.</param>
        /// <returns>A vector containing the of every component with respect to its new base.</returns>
        public float4 Log(float4 newBase)
        {
            // Math.Log(a, base) returns NaN for a negative a or base, and also for a base of 1. A
            // component of 0 with a base greater than 1 gives negative infinity.
            return new float4((float)Math.Log(x, newBase.x), (float)Math.Log(y, newBase.y), (float)Math.Log(z, newBase.z), (float)Math.Log(w, newBase.w));
        }

        /// <summary>Computes the logarithm of every vector component with respect to its new base.</summary>
        /// <param name="newBase">The new base.</param>
        /// <returns>A vector containing the of every component with respect to its new base.</returns>
        public float4 Log(float newBase)
        {
            return new float4((float)Math.Log(x, newBase), (float)Math.Log(y, newBase), (float)Math.Log(z, newBase), (float)Math.Log(w, newBase));
        }

        /// <summary>Computes the base 10 logarithm of every component in the vector.</summary>
        /// <returns>A vector containing The base 10 logarithm of each component in the vector.</returns>
        public float4 Log10()
        {
            return new float4((float)Math.Log10(x), (float)Math.Log10(y), (float)Math.Log10(z), (float)Math.Log10(w));
        }

        /// <summary>Computes this instance raised to the power corresponding to the vector components.</summary>
        /// <param name="y">Power vector.</param>
        /// <returns>A vector containing this instance raised to the power corresponding to the vector components.</returns>
        public float4 Pow(float4 y)
        {
            // Each component is widened to double, raised to the power and narrowed back to float.
            // A negative base with a non-integer exponent gives NaN, and results beyond float
            // range become infinity.
            return new float4((float)Math.Pow(this.x, y.x), (float)Math.Pow(this.y, y.y), (float)Math.Pow(this.z, y.z), (float)Math.Pow(this.w, y.w));
        }

        /// <summary>Computes this instance raised to the power corresponding to the vector components.</summary>
        /// <param name="y">Power vector.</param>
        /// <returns>A vector containing this instance raised to the power corresponding to the vector components.</returns>
        public float4 Pow(float y)
        {
            // The same exponent is used for every component, with the same NaN and infinity rules
            // as the per-component overload.
            return new float4((float)Math.Pow(this.x, (double)y), (float)Math.Pow(this.y, (double)y), (float)Math.Pow(this.z, (double)y), (float)Math.Pow(this.w, (double)y));
        }

        /// <summary>Performs a banker's rounding of every component in the vector.</summary>
        /// <returns>A vector containing the bankers rounding of each component in the vector.</returns>
        public float4 Round()
        {
            // Math.Round with no mode rounds halves to the nearest even value, so 2.5 becomes 2,
            // 3.5 becomes 4 and -0.5 becomes -0.
            return new float4((float)Math.Round(x), (float)Math.Round(y), (float)Math.Round(z), (float)Math.Round(w));
        }

        /// <summary>Computes the sign of each component in the vector.</summary>
        /// <returns>A vector containing the sign of each component in the vector.</returns>
        public float4 Sign()
        {
            // Math.Sign returns an int that is widened to -1, 0 or 1 here. Math.Sign throws
            // ArithmeticException for a NaN component, so this method is the one element-wise
            // function that can throw.
            return new float4(Math.Sign(x), Math.Sign(y), Math.Sign(z), Math.Sign(w));
        }

        /// <summary>Computes the sine of each component in the vector.</summary>
        /// <returns>A vector containing the sine of each component in the vector.</returns>
        public float4 Sin()
        {
            return new float4((float)Math.Sin(x), (float)Math.Sin(y), (float)Math.Sin(z), (float)Math.Sin(w));
        }

        /// <summary>Computes the hyperbolic sine of each component in the vector.</summary>
        /// <returns>A vector containing the hyperbolic sine of each component in the vector.</returns>
        public float4 Sinh()
        {
            // Large magnitudes overflow to infinity after narrowing to float.
            return new float4((float)Math.Sinh(x), (float)Math.Sinh(y), (float)Math.Sinh(z), (float)Math.Sinh(w));
        }

        /// <summary>Computes the square root of each component in the vector.</summary>
        /// <returns>A vector containing the square root of each component in the vector.</returns>
        public float4 Sqrt()
        {
            // A negative component gives NaN and does not throw.
            return new float4((float)Math.Sqrt(x), (float)Math.Sqrt(y), (float)Math.Sqrt(z), (float)Math.Sqrt(w));
        }

        /// <summary>Computes the tangent of each component in the vector.</summary>
        /// <returns>A vector containing the tangent of each component in the vector.</returns>
        public float4 Tan()
        {
            return new float4((float)Math.Tan(x), (float)Math.Tan(y), (float)Math.Tan(z), (float)Math.Tan(w));
        }

        /// <summary>Computes the hyperbolic tangent of each component in the vector.</summary>
        /// <returns>A vector containing the hyperbolic tangent of each component in the vector.</returns>
        public float4 Tanh()
        {
            return new float4((float)Math.Tanh(x), (float)Math.Tanh(y), (float)Math.Tanh(z), (float)Math.Tanh(w));
        }

        /// <summary>Truncates every component in the vector.</summary>
        /// <returns>A vector containing the truncation of each component in the vector.</returns>
        public float4 Truncate()
        {
            return new float4((float)Math.Truncate(x), (float)Math.Truncate(y), (float)Math.Truncate(z), (float)Math.Truncate(w));
        }

        /// <summary>Computes the reciprocal of every component in this vector.</summary>
        /// <returns>A vector containing the reciprocal of this vector.</returns>
        public float4 Reciprocal()
        {
            // A zero component gives infinity with the sign of that zero. The method does not
            // throw.
            return new float4(1f / x, 1f / y, 1f / z, 1f / w);
        }

        /// <summary>Linearly interpolates between two vectors by the given amount per component.</summary>
        /// <param name="vector2">The vector to interpolate towards.</param>
        /// <param name="t">The amount to interpolate between the two vectors, per component.</param>
        /// <returns>The result of the interpolation.</returns>
        public float4 Lerp(float4 vector2, float4 t)
        {
            // Here t is per component and is not clamped, so values outside 0..1 extrapolate. For
            // example, with x = 2, vector2.x = 6 and t.x = 0.25, the result is 2 + 4 × 0.25 = 3,
            // and t.x = 2 gives 10.
            return new float4(x + (vector2.x - x) * t.x, y + (vector2.y - y) * t.y, z + (vector2.z - z) * t.z, w + (vector2.w - w) * t.w);
        }

        /// <summary>Linearly interpolates between two vectors by the given amount.</summary>
        /// <param name="vector2">The vector to interpolate towards.</param>
        /// <param name="t">The amount to interpolate between the two vectors.</param>
        /// <returns>The result of the interpolation.</returns>
        public float4 Lerp(float4 vector2, float t)
        {
            // A t of 0 gives this vector exactly, but a t of 1 may differ from vector2 by rounding
            // because the form is a + (b - a) × t. For example, with x = 2 and vector2.x = 6, t =
            // 0.5 gives 4.
            return new float4(x + (vector2.x - x) * t, y + (vector2.y - y) * t, z + (vector2.z - z) * t, w + (vector2.w - w) * t);
        }

        /// <summary>Restricts a value to be within a specified range.</summary>
        /// <param name="min">The value to clamp to the inclusive minimum.</param>
        /// <param name="max">The value to clamp to the inclusive maximum.</param>
        /// <returns>The clamped value.</returns>
        public float4 Clamp(float4 min, float4 max)
        {
            // Min is tested before max, so if min.x is greater than max.x the result is min.x. A
            // NaN component fails both tests and passes through unchanged.
            return new float4(x < min.x ? min.x : x > max.x ? max.x : x, y < min.y ? min.y : y > max.y ? max.y : y, z < min.z ? min.z : z > max.z ? max.z : z, w < min.w ? min.w : w > max.w ? max.w : w);
        }

        /// <summary>Restricts a value to be within a specified range.</summary>
        /// <param name="min">The value to clamp to the inclusive minimum.</param>
        /// <param name="max">The value to clamp to the inclusive maximum.</param>
        /// <returns>The clamped value.</returns>
        public float4 Clamp(float min, float max)
        {
            // If min is greater than max, every component becomes min. NaN components pass through
            // unclamped.
            return new float4(x < min ? min : x > max ? max : x, y < min ? min : y > max ? max : y, z < min ? min : z > max ? max : z, w < min ? min : w > max ? max : w);
        }

        /// <summary>Clamps every component to the range from 0 to 1.</summary>
        public float4 Saturate()
        {
            // The bounds are written as double but give the same result as float bounds. A NaN
            // component passes through unchanged instead of becoming 0 or 1.
            return new float4(x < 0d ? 0f : x > 1d ? 1f : x, y < 0d ? 0f : y > 1d ? 1f : y, z < 0d ? 0f : z > 1d ? 1f : z, w < 0d ? 0f : w > 1d ? 1f : w);
        }

        /// <summary>Calculates the dot product of two vectors.</summary>
        /// <param name="vector2">The second vector.</param>
        /// <returns>The dot product.</returns>
        public float Dot(float4 vector2)
        {
            // The products and their sum are computed in double and rounded to float once, the
            // same way as LengthSquared.
            return (float)((double)x * vector2.x + (double)y * vector2.y + (double)z * vector2.z + (double)w * vector2.w);
        }

        /// <summary>Returns a value indicating the sum of the elements in this vector.</summary>
        /// <returns>The sum of the vectors elements.</returns>
        public float Sum()
        {
            // Unlike Dot and LengthSquared, this adds in float precision from left to right, so
            // large values of opposite sign can lose the smaller terms.
            return x + y + z + w;
        }

        /// <summary>Returns a value indicating whether the given vector is close to the current vector by performing a test on a per component basis. This method uses the FloatExtensions.IsClose() method in performing its test.</summary>
        /// <param name="vector2">The vector to check against the current vector.</param>
        /// <returns>true if the given vector is close; otherwise, false.</returns>
        public bool IsClose(float4 vector2)
        {
            return FloatExtensions.IsClose(X, vector2.X) && FloatExtensions.IsClose(Y, vector2.Y) && FloatExtensions.IsClose(Z, vector2.Z) && FloatExtensions.IsClose(W, vector2.W);
        }

        /// <summary>Returns a value indicating whether the given vector is close to the current vector by performing a test on a per component basis. This method uses the epsilon parameter in its test.</summary>
        /// <param name="vector2">The vector to check against the current vector.</param>
        /// <param name="epsilon">The amount of error allowed.</param>
        /// <returns>true if the given vector is close; otherwise, false.</returns>
        public bool IsClose(float4 vector2, float epsilon)
        {
            // The comparison is strict, so an epsilon of 0 or less always returns false, and so
            // does any NaN difference. The comparison uses absolute difference with no scaling by
            // magnitude.
            float4 abs = Subtract(vector2).Abs();
            return abs.X < epsilon && abs.Y < epsilon && abs.Z < epsilon && abs.W < epsilon;
        }

        /// <summary>Returns a value that indicates whether each pair of elements in two specified vectors is equal.</summary>
        /// <param name="vector1">The first vector to compare.</param>
        /// <param name="vector2">The second vector to compare.</param>
        /// <returns>true if the two vector instances are equal; otherwise, false.</returns>
        public static bool operator ==(float4 vector1, float4 vector2)
        {
            // Both sides are widened to double, which gives the same result as comparing floats.
            // Because IEEE comparison is used, a vector holding NaN is never == to anything, even
            // itself, while 0 and -0 compare equal.
            return (double)vector1.x == (double)vector2.x && (double)vector1.y == (double)vector2.y && (double)vector1.z == (double)vector2.z && (double)vector1.w == (double)vector2.w;
        }

        /// <summary>Returns a value that indicates whether any pair of elements in the given vectors is not equal.</summary>
        /// <param name="vector1">The first vector to compare.</param>
        /// <param name="vector2">The second vector to compare.</param>
        /// <returns>true if vector1 and vector2 are not equal; otherwise, false.</returns>
        public static bool operator !=(float4 vector1, float4 vector2)
        {
            return !(vector1 == vector2);
        }

        /// <summary>Helper method to compare two float4 objects.</summary>
        public static bool Equals(float4 vector1, float4 vector2)
        {
            // float.Equals treats NaN as equal to NaN, unlike the == operator, so Equals and ==
            // disagree only when a component is NaN. Dictionary and hash lookups go through this
            // method, which lets a NaN vector still be found as a key.
            return vector1.x.Equals(vector2.x) && vector1.y.Equals(vector2.y) && vector1.z.Equals(vector2.z) && vector1.w.Equals(vector2.w);
        }

        /// <summary>Returns a value that indicates whether this instance is equal to a specified object.</summary>
        /// <param name="o">The object to compare with this instance.</param>
        /// <returns>true if the object is a float4 that has the same values as this instance; otherwise, false.</returns>
        public override bool Equals(object o)
        {
            // The value is unboxed only after the type test, so boxed values of any other type,
            // including float3 or float2, return false and do not throw.
            if (o == null || !(o is float4)) return false;
            return Equals(this, (float4)o);
        }

        /// <summary>Returns a value that indicates whether this instance is equal to the supplied float4 value.</summary>
        /// <param name="value">The vector to compare with this instance.</param>
        /// <returns>true if this instance is equal to value; otherwise, false.</returns>
        public bool Equals(float4 value)
        {
            return Equals(this, value);
        }

        /// <summary>Calculates the hash value for the vector using the exclusive OR function on the hash code of each component.</summary>
        /// <returns>The hash value.</returns>
        public override int GetHashCode()
        {
            // XOR of the component hashes does not depend on order, so (1, 2, 3, 4) and (4, 3, 2,
            // 1) hash alike. Equal pairs also cancel, so every vector of the form (a, a, b, b)
            // gets the same hash. This is still consistent with Equals, because equal vectors have
            // equal component hashes.
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode();
        }

        /// <summary>
        /// Parsing always uses the invariant culture, so "1.5,2,3,4" means the same on every
        /// machine whatever the current culture. It reads four required tokens in x, y, z, w order
        /// and then checks that the input ends, so there is no form that fills the last components
        /// the way the shorter constructors do.
        /// </summary>
        public static float4 Parse(string source)
        {
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            TokenizerHelper helper = new TokenizerHelper(source, cultureInfo);
            // Arguments are evaluated left to right, which fixes the token order as x, y, z, w.
            float4 value = new float4(Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo), Convert.ToSingle(helper.NextTokenRequired(), cultureInfo));
            helper.LastTokenRequired();
            return value;
        }

        /// <summary>Returns the string representation for the vector in the default numeric format.</summary>
        /// <returns>The string representation of the vector.</returns>
        public override string ToString()
        {
            // With a null format and provider, formatting depends on how ConvertToString handles
            // null, which is where the output of Parse and ToString must be kept in agreement.
            return ConvertToString(null, null);
        }

        /// <summary>Gets the string representation for the vector in the default numeric format using the provided format provider.</summary>
        /// <param name="provider">The format provider to use when determining the numeric format.</param>
        /// <returns>The string representation of the vector.</returns>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }
        /// <summary>Returns the string representation for the vector using the specified format and format provider.</summary>
        /// <param name="format">The format string.</param>
        /// <param name="provider">The format provider.</param>
        /// <returns>The string representation of the vector.</returns>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }
    }
}
