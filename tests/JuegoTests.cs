/*
 * Drives the game through the console host's own text lines: the constructor sends Console into
 * salida and calls Juego.Iniciar, which resets the engine, so each test starts in the menu scene.
 * Hacer asserts each line is accepted, and sounds are counted as the sound: lines printed into
 * salida.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test plays from the example's start; the engine is shared, so they run one at a time.
public class JuegoTests
{
	readonly StringWriter salida = new StringWriter();

	public JuegoTests()
	{
		Console.SetOut(salida);
		Juego.Iniciar();
	}

	static void Hacer(params string[] lineas)
	{
		foreach (string linea in lineas)
			Assert.True(Juego.Hacer(linea), linea);
	}

	static string Etiqueta(string nombre) => GameObject.Find(nombre).GetComponent<UILabel>().text;

	/// <summary>
	/// int.Parse throws once the label reads Fin, so this serves only while a number is shown.
	/// </summary>
	static int Actual => int.Parse(Etiqueta("numeroActual"));

	[Theory]
	[InlineData(null, 75)]
	[InlineData("0", 50)]
	[InlineData("1", 75)]
	[InlineData("2", 90)]
	[InlineData("3", 100)]
	public void ElegirCuantosNumerosYEmpezar(string entrada, int total)
	{
		if (entrada != null)
			Hacer(entrada);
		Hacer("empezar");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("FALTAN " + total + " NUMEROS", Etiqueta("numerosRestantes"));
	}

	[Theory]
	[InlineData(true, "escape", true)]
	[InlineData(false, "return", true)]
	[InlineData(true, "return", false)]
	public void Salir(bool enJuego, string tecla, bool sale)
	{
		if (enJuego)
			Hacer("empezar");
		Hacer(tecla);
		Assert.Equal(sale, Engine.Quitting);
	}

	[Fact]
	public void CantarUnNumeroYBloquearCincoSegundos()
	{
		Hacer("empezar", "lanzar");
		int numero = Actual;
		Assert.InRange(numero, 1, 75);
		Assert.Equal("FALTAN 74 NUMEROS", Etiqueta("numerosRestantes"));
		Assert.Equal(numero + " - ", Etiqueta("NumerosCantados"));
		Assert.Equal("5.00", Etiqueta("lbl_btn_lanzar"));
		// 4.75 s (38 frames) later the count stays at 74, yet the number's sound prints a second
		// time; 0.25 s more brings back Lanzar!.
		Hacer("esperar 4.75", "lanzar");
		Assert.Equal("FALTAN 74 NUMEROS", Etiqueta("numerosRestantes"));
		Assert.Equal(2, salida.ToString().Split('\n').Count(l => l == "sound: " + numero));
		Hacer("esperar 0.25");
		Assert.Equal("Lanzar!", Etiqueta("lbl_btn_lanzar"));
	}

	[Fact]
	public void CantarTodosUnaVezOrdenadosYLuegoFin()
	{
		Hacer("0", "empezar");
		// Each call waits out the 5 s block; the list is then expected ascending whatever order
		// the numbers came in.
		for (int i = 0; i < 50; i++)
			Hacer("lanzar", "esperar 5.25");
		string todos = string.Concat(Enumerable.Range(1, 50).Select(n => n + " - "));
		Assert.Equal(todos, Etiqueta("NumerosCantados"));
		Hacer("lanzar");
		Assert.Equal("Fin", Etiqueta("numeroActual"));
		Assert.Equal(todos, Etiqueta("NumerosCantados"));
	}

	[Fact]
	public void CantarConTemporizadorYParar()
	{
		Hacer("empezar", "modo", "lanzar");
		Assert.Contains("sound: click", salida.ToString());
		Assert.Equal("PARAR!", Etiqueta("lbl_btn_cantar"));
		// One modo click gives calls every 6 s: none by 5.75 s, one at 6, another at 12; after
		// space none come in the next 12 s.
		Hacer("esperar 5.75");
		Assert.Equal("FALTAN 74 NUMEROS", Etiqueta("numerosRestantes"));
		Hacer("esperar 0.25");
		Assert.Equal("FALTAN 73 NUMEROS", Etiqueta("numerosRestantes"));
		Hacer("esperar 6");
		Assert.Equal("FALTAN 72 NUMEROS", Etiqueta("numerosRestantes"));
		Hacer("space", "esperar 12");
		Assert.Equal("Manual", Etiqueta("lbl_btn_canta_auto"));
		Assert.Equal("FALTAN 72 NUMEROS", Etiqueta("numerosRestantes"));
	}

	[Fact]
	public void LaTeclaTRecorreLosModosHastaManual()
	{
		// Six t presses reach Auto 10s and a seventh wraps to Manual; each press is held one frame
		// and released the next.
		Hacer("empezar", "t", "t", "t", "t", "t", "t");
		Assert.Equal("Auto 10s", Etiqueta("lbl_btn_canta_auto"));
		Hacer("t");
		Assert.Equal("Manual", Etiqueta("lbl_btn_canta_auto"));
	}

	[Fact]
	public void OirOtraVezElNumeroActual()
	{
		Hacer("empezar", "lanzar", "esperar 5.25");
		// Clearing the output counts only the replays: the two clicks print the sound at once and
		// once more within 2 s.
		salida.GetStringBuilder().Clear();
		Hacer("otra", "otra");
		Assert.Equal("sound: " + Actual + "\n", salida.ToString().Replace("\r", ""));
		Hacer("esperar 2");
		Assert.Equal(2, salida.ToString().Split('\n').Count(l => l == "sound: " + Actual));
		Assert.Equal("FALTAN 74 NUMEROS", Etiqueta("numerosRestantes"));
	}

	[Fact]
	public void VerificarUnNumeroDelCarton()
	{
		Hacer("empezar", "lanzar");
		void Verificar(string texto, string resultado, Color color)
		{
			Hacer("verificar " + texto);
			Assert.Equal(resultado, Etiqueta("lbl_resultado"));
			Assert.Equal(color, GameObject.Find("lbl_resultado").GetComponent<UILabel>().color);
			Assert.Equal(color, GameObject.Find("panel_verificar").GetComponent<UISprite>().color);
			Assert.Equal(color, GameObject.Find("txt_verificar").GetComponent<UISprite>().color);
		}
		Verificar(Actual.ToString(), "SI", Color.green);
		// Actual % 75 + 1 is another number in 1 to 75, e.g. 75 gives 1, 30 gives 31.
		Verificar((Actual % 75 + 1).ToString(), "NO", Color.red);
		Verificar("", "NO", Color.red);
		Verificar("abc", "NO", Color.red);
		Hacer("lanzar");
		Assert.False(Engine.Quitting);
	}

	[Theory]
	[InlineData("reiniciar")]
	[InlineData("ctrl+r")]
	public void ReiniciarVuelveAlMenuCon75(string accion)
	{
		// Choosing 100 first shows the restart brings back the default 75 rather than keeping the
		// last choice.
		Hacer("3", "empezar", accion);
		Assert.Equal(0, Application.loadedLevel);
		Hacer("empezar");
		Assert.Equal("FALTAN 75 NUMEROS", Etiqueta("numerosRestantes"));
	}

	[Fact]
	public void ElBrilloSaltaALugaresAlAzar()
	{
		Hacer("esperar 10");
		GameObject brillo = Engine.Objects.Single(o => o.GetComponent<ParticleEmitter>() != null);
		Assert.True(brillo.GetComponent<ParticleEmitter>().enabled);
		// Forty samples one second apart must all lie within -5 to 4 on x and y, z 0, and not all
		// match.
		var lugares = Enumerable.Range(0, 40).Select(_ => { Hacer("esperar 1"); return brillo.transform.position; }).ToList();
		Assert.All(lugares, p => Assert.True(p.x >= -5 && p.x <= 4 && p.y >= -5 && p.y <= 4 && p.z == 0));
		Assert.True(lugares.Distinct().Count() > 1);
	}
}
