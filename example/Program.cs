// The start: plays Unity's part for the bingo caller. It builds the objects of the two scenes that
// the scripts look up, turns each typed line into a click, a key or passing time, and prints the labels.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Begin sets level 0 to load, so this first frame builds the menu before any line is read.
Juego.Iniciar();
// Input ends at end of stream or once a script calls Application.Quit; accepted lines print the
// screen, others the help.
for (string linea; !Engine.Quitting && (linea = Console.ReadLine()) != null;)
	Console.WriteLine(Juego.Hacer(linea) ? Juego.Pantalla() : Juego.Ayuda);
if (Engine.Quitting)
	Console.WriteLine("Application.Quit");

public static class Escenas
{
	static readonly string[] etiquetas = { "numerosRestantes", "lbl_btn_reiniciar", "lbl_btn_cantar", "lbl_btn_canta_auto", "lbl_btn_lanzar", "numeroActual", "NumerosCantados", "lbl_resultado" };

	/// <summary>
	/// Engine calls this after dropping every object not kept: 0 builds the menu, any other level
	/// the game scene.
	/// </summary>
	public static void Construir(int nivel)
	{
		if (nivel == 0)
		{
			new GameObject("Datos").AddComponent<DontDestroy>();
			// Value 1 is the 75 in the help's 50/75/90/100 order, the count a game started without
			// choosing shows.
			new GameObject("Dropdown").AddComponent<UnityEngine.UI.Dropdown>().value = 1;
			GameObject menu = new GameObject("Menu");
			menu.AddComponent<ControlDatos>();
			menu.AddComponent<SiguienteNivel>();
			menu.AddComponent<CerrarApp>();
			GameObject brillo = new GameObject("Brillo");
			brillo.AddComponent<ParticleEmitter>();
			brillo.AddComponent<CambiarPosicion>();
			return;
		}
		GameObject juego = new GameObject("Bingo");
		ControlBingo bingo = juego.AddComponent<ControlBingo>();
		juego.AddComponent<AudioSource>();
		juego.AddComponent<CerrarApp>();
		// One blank placeholder clip per number, named by its number.
		for (int n = 1; n <= 100; n++)
			bingo.sonidos.Add(new AudioClip { name = n.ToString() });
		foreach (string etiqueta in etiquetas)
			new GameObject(etiqueta).AddComponent<UILabel>();
		GameObject campo = new GameObject("txt_verificar");
		campo.AddComponent<UIInput>();
		campo.AddComponent<UISprite>();
		new GameObject("panel_verificar").AddComponent<UISprite>();
		GameObject camara = new GameObject("Main Camera");
		camara.AddComponent<Camera>();
		camara.AddComponent<AudioSource>().clip = new AudioClip { name = "click" };
	}
}

public static class Juego
{
	/// <summary>
	/// Seconds per frame: one second of play is eight frames.
	/// </summary>
	public const float Cuadro = 0.125f;
	public const string Ayuda = "acciones: 0-3 (50/75/90/100), empezar, lanzar, modo, otra o parar, verificar [n], reiniciar, escape, return, space, t, ctrl+r, esperar <segundos>";

	public static void Iniciar()
	{
		Engine.Begin(Escenas.Construir);
		Engine.Frame(Cuadro);
	}

	/// <summary>Does what the player's click, key or wait does, then runs a frame; false if the line can't be read here.</summary>
	public static bool Hacer(string linea)
	{
		// Split in at most two, action and argument; an empty line leaves accion empty and fails
		// in the key parsing below.
		string[] partes = linea.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string accion = partes.Length > 0 ? partes[0].ToLowerInvariant() : "";
		string resto = partes.Length > 1 ? partes[1].Trim() : "";
		switch (accion)
		{
			case "0": case "1": case "2": case "3":
				return Pulsar<ControlDatos>(datos =>
				{
					GameObject.Find("Dropdown").GetComponent<UnityEngine.UI.Dropdown>().value = accion[0] - '0';
					datos.ActualizarCombo();
				});
			case "empezar": return Pulsar<SiguienteNivel>(nivel => nivel.CargarSiguiente());
			case "lanzar": return Pulsar<ControlBingo>(bingo => bingo.cantar());
			case "modo": return Pulsar<ControlBingo>(bingo => bingo.CambiarIndice());
			case "otra": case "parar": return Pulsar<ControlBingo>(bingo => bingo.BotonPararMixto());
			case "reiniciar": return Pulsar<ControlBingo>(bingo => bingo.reiniciar());
			case "verificar":
				return Pulsar<ControlBingo>(bingo =>
				{
					GameObject.Find("txt_verificar").GetComponent<UIInput>().value = resto;
					bingo.verificar();
				});
			case "esperar":
				if (!float.TryParse(resto, NumberStyles.Float, CultureInfo.InvariantCulture, out float segundos))
					return false;
				// Seconds round, half to even, to whole frames: 5.25 gives 42, 0.0625 gives 0, a
				// negative time none.
				for (int i = 0; i < Math.Round(segundos / Cuadro) && !Engine.Quitting; i++)
					Engine.Frame(Cuadro);
				return true;
		}
		// ctrl+r becomes LeftControl and R, matched ignoring case; the letter check refuses
		// digits, which Enum.TryParse would accept as values.
		string[] nombres = accion.Replace("ctrl", "LeftControl").Split('+');
		KeyCode[] teclas = new KeyCode[nombres.Length];
		for (int i = 0; i < nombres.Length; i++)
			if (!char.IsLetter(nombres[i].FirstOrDefault()) || !Enum.TryParse(nombres[i], true, out teclas[i]))
				return false;
		// Held for one frame, released in the next.
		Engine.Frame(Cuadro, teclas);
		// The release frame lets GetKeyUp fire and makes a repeated key a fresh GetKeyDown.
		if (!Engine.Quitting)
			Engine.Frame(Cuadro);
		return true;
	}

	/// <summary>
	/// Targets the first T in the scene; Engine.Run prints a throw instead of raising it, and the
	/// frame lets Update and due invokes react.
	/// </summary>
	static bool Pulsar<T>(Action<T> clic)
	{
		T destino = Engine.Find<T>();
		if (destino == null)
			return false;
		Engine.Run(() => clic(destino));
		Engine.Frame(Cuadro);
		return true;
	}

	/// <summary>
	/// Objects come in creation order; label newlines are stripped to keep one line each.
	/// </summary>
	public static string Pantalla()
	{
		string pantalla = "escena " + Application.loadedLevel;
		foreach (GameObject objeto in Engine.Objects)
		{
			if (objeto.GetComponent<UILabel>() is UILabel etiqueta)
				pantalla += "\n" + objeto.name + ": " + etiqueta.text.Replace("\n", "");
			if (objeto.GetComponent<ParticleEmitter>() is ParticleEmitter emisor && emisor.enabled)
				pantalla += "\n" + objeto.name + " en " + objeto.transform.position.x + ", " + objeto.transform.position.y;
		}
		if (GameObject.Find("lbl_resultado") is GameObject resultado)
		{
			Color color = resultado.GetComponent<UILabel>().color;
			// Any other colour, one never set included, prints ninguno.
			pantalla += "\ncolor de lbl_resultado: " + (color == Color.red ? "rojo" : color == Color.green ? "verde" : "ninguno");
		}
		return pantalla;
	}
}
