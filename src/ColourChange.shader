// Blank placeholder of the screen colour shader that Camera_Sidescroll.InitMaterial asks for:
// it passes the colour through; _Float1 is declared for ChangeSceneColour and not used.
Shader "Custom/ColourChange"
{
    Properties
    {
        _Color ("Color", Color) = (1, 1, 1, 1)
        _Float1 ("Float1", Float) = 0
    }
    SubShader
    {
        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "UnityCG.cginc"

            fixed4 _Color;
            float _Float1;

            float4 vert (float4 vertex : POSITION) : SV_POSITION
            {
                return UnityObjectToClipPos(vertex);
            }

            fixed4 frag () : SV_Target
            {
                return _Color;
            }
            ENDCG
        }
    }
}
