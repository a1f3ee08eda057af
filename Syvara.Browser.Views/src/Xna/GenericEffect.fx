float4x4 g_viewProj;
float4x4 g_world;
texture g_texture0;
texture g_texture1;
float3 g_lightAmbient;
float3 g_lightDir[3];
float3 g_lightDiffuse[3];
float4 g_color = 1;

sampler s0 : register(s0) = sampler_state { Texture = <g_texture0>; };
sampler s1 : register(s1) = sampler_state { Texture = <g_texture1>; };

struct VSOutput
{
	float4 Position : POSITION;
	float4 Color : COLOR0;
	float2 TexCoord : TEXCOORD0;
	float3 Normal : TEXCOORD1;
};

float4 Transform(float3 position)
{
	return mul(mul(float4(position, 1), g_world), g_viewProj);
}

float3 Light(float3 normal)
{
	float3 light = g_lightAmbient;
	for (int i = 0; i < 3; i++)
		light += g_lightDiffuse[i] * saturate(dot(normal, -g_lightDir[i]));
	return light;
}

VSOutput VSMain(float3 position : POSITION, float4 color : COLOR0, float2 texCoord : TEXCOORD0, float3 normal : NORMAL)
{
	VSOutput output;
	output.Position = Transform(position);
	output.Color = color;
	output.TexCoord = texCoord;
	output.Normal = mul(normal, (float3x3)g_world);
	return output;
}

VSOutput VSPosition(float3 position : POSITION)
{
	return VSMain(position, 1, 0, 0);
}

VSOutput VSColor(float3 position : POSITION, float4 color : COLOR0)
{
	return VSMain(position, color, 0, 0);
}

VSOutput VSTexture(float3 position : POSITION, float2 texCoord : TEXCOORD0)
{
	return VSMain(position, 1, texCoord, 0);
}

VSOutput VSColorTexture(float3 position : POSITION, float4 color : COLOR0, float2 texCoord : TEXCOORD0)
{
	return VSMain(position, color, texCoord, 0);
}

VSOutput VSPositionNormal(float3 position : POSITION, float3 normal : NORMAL)
{
	return VSMain(position, 1, 0, normal);
}

VSOutput VSNormalTexture(float3 position : POSITION, float3 normal : NORMAL, float2 texCoord : TEXCOORD0)
{
	return VSMain(position, 1, texCoord, normal);
}

VSOutput VSScreen(float3 position : POSITION, float4 color : COLOR0, float2 texCoord : TEXCOORD0)
{
	VSOutput output = VSMain(0, color, texCoord, 0);
	output.Position = mul(float4(position, 1), g_viewProj);
	return output;
}

float4 PSPosition(VSOutput input) : COLOR0
{
	return g_color;
}

float4 PSColor(VSOutput input) : COLOR0
{
	return input.Color;
}

float4 PSTexture(VSOutput input) : COLOR0
{
	return tex2D(s0, input.TexCoord);
}

float4 PSColorTexture(VSOutput input) : COLOR0
{
	return tex2D(s0, input.TexCoord) * input.Color * g_color;
}

float4 PSPositionNormal(VSOutput input) : COLOR0
{
	return float4(Light(normalize(input.Normal)), 1);
}

float4 PSNormalTexture(VSOutput input) : COLOR0
{
	float4 color = tex2D(s0, input.TexCoord);
	return float4(color.rgb * Light(normalize(input.Normal)), color.a);
}

float4 PSNormalTextureEnvMap(VSOutput input) : COLOR0
{
	float3 normal = normalize(input.Normal);
	float4 color = tex2D(s0, input.TexCoord);
	float4 env = tex2D(s1, normal.xy * 0.5 + 0.5);
	return float4(color.rgb * Light(normal) + env.rgb * (1 - color.a), 1);
}

float4 PSEnvColorTexture(VSOutput input) : COLOR0
{
	return tex2D(s0, input.TexCoord) * input.Color;
}

technique Position { pass { VertexShader = compile vs_2_0 VSPosition(); PixelShader = compile ps_2_0 PSPosition(); } }
technique Color { pass { VertexShader = compile vs_2_0 VSColor(); PixelShader = compile ps_2_0 PSColor(); } }
technique Texture { pass { VertexShader = compile vs_2_0 VSTexture(); PixelShader = compile ps_2_0 PSTexture(); } }
technique ColorTexture { pass { VertexShader = compile vs_2_0 VSColorTexture(); PixelShader = compile ps_2_0 PSColorTexture(); } }
technique PositionNormal { pass { VertexShader = compile vs_2_0 VSPositionNormal(); PixelShader = compile ps_2_0 PSPositionNormal(); } }
technique NormalTexture { pass { VertexShader = compile vs_2_0 VSNormalTexture(); PixelShader = compile ps_2_0 PSNormalTexture(); } }
technique NormalTexture_EnvMap { pass { VertexShader = compile vs_2_0 VSNormalTexture(); PixelShader = compile ps_2_0 PSNormalTextureEnvMap(); } }
technique EnvColorTexture { pass { VertexShader = compile vs_2_0 VSColorTexture(); PixelShader = compile ps_2_0 PSEnvColorTexture(); } }
technique EnvTexture { pass { VertexShader = compile vs_2_0 VSTexture(); PixelShader = compile ps_2_0 PSTexture(); } }
technique Screen { pass { VertexShader = compile vs_2_0 VSScreen(); PixelShader = compile ps_2_0 PSEnvColorTexture(); } }
