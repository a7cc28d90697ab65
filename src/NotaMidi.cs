using System;
using UnityEngine;


/// <summary>
/// Nota midi.
/// </summary>
[Serializable]
public class NotaMidi
{
	/// <summary>
	/// A MIDI note; -1 in end time, key, velocity, octave or channel means unset.
	/// </summary>
	[SerializeField]
	private int tiempoInicio;
	[SerializeField]
	private int tiempoFin;
	[SerializeField]
	private int key;
	[SerializeField]
	private int velocidad;
	[SerializeField]
	private string nombre = string.Empty;
	[SerializeField]
	private int octava = -1;
	[SerializeField]
	private int canal = -1;
		
	/// <summary>
	/// Initializes a new instance of the <see cref="NotaMidi"/> class.
	/// </summary>
	public NotaMidi() : this(0, -1, -1, -1, string.Empty, -1, -1)
	{}
		
	/// <summary>
	/// Initializes a new instance of the <see cref="NotaMidi"/> class.
	/// </summary>
	/// <param name="ti">Ti.</param>
	/// <param name="k">K.</param>
	/// <param name="v">V.</param>
	public NotaMidi(int ti, int k, int v) : this(ti, -1, k, v, string.Empty, -1, -1)
	{}
		
	/// <summary>
	/// Initializes a new instance of the <see cref="NotaMidi"/> class.
	/// </summary>
	/// <param name="ti">Ti.</param>
	/// <param name="tf">Tf.</param>
	/// <param name="k">K.</param>
	/// <param name="v">V.</param>
	public NotaMidi(int ti, int tf, int k, int v) : this(ti, tf, k, v, string.Empty, -1, -1)
	{}
		
	/// <summary>
	/// Initializes a new instance of the <see cref="NotaMidi"/> class.
	/// </summary>
	/// <param name="ti">Ti.</param>
	/// <param name="tf">Tf.</param>
	/// <param name="k">K.</param>
	/// <param name="v">V.</param>
	/// <param name="n">N.</param>
	/// <param name="o">O.</param>
	/// <param name="c">C.</param>
	public NotaMidi(int ti, int tf, int k, int v, string n, int o, int c)
	{
		tiempoInicio = ti;
		tiempoFin = tf;
		key = k;
		velocidad = v;
		nombre = n;
		octava = o;
		canal = c;
	}
		
	/// <summary>
	/// Gets or sets the tiempo inicio.
	/// </summary>
	/// <value>The tiempo inicio.</value>
	public int TiempoInicio
	{
		get { return tiempoInicio; }
		set { tiempoInicio = value; }
	}
		
	/// <summary>
	/// Gets or sets the tiempo fin.
	/// </summary>
	/// <value>The tiempo fin.</value>
	public int TiempoFin
	{
		get { return tiempoFin; }
		set { tiempoFin = value; }
	}
		
	/// <summary>
	/// Gets or sets the key.
	/// </summary>
	/// <value>The key.</value>
	public int Key
	{
		get { return key; }
		set { key = value; }
	}
		
	/// <summary>
	/// Gets or sets the velocidad.
	/// </summary>
	/// <value>The velocidad.</value>
	public int Velocidad
	{
		get { return velocidad; }
		set { velocidad = value; }
	}
		
	/// <summary>
	/// Gets or sets the nombre.
	/// </summary>
	/// <value>The nombre.</value>
	public string Nombre
	{
		get { return nombre; }
		set { nombre = value; }
	}
		
	/// <summary>
	/// Gets or sets the octava.
	/// </summary>
	/// <value>The octava.</value>
	public int Octava
	{
		get { return octava; }
		set { octava = value; }
	}
		
	/// <summary>
	/// Gets or sets the canal.
	/// </summary>
	/// <value>The canal.</value>
	public int Canal
	{
		get { return canal; }
		set { canal = value; }
	}
		
	/// <summary>
	/// Gets the duracion en milisegundos.
	/// </summary>
	/// <value>The duracion en milisegundos.</value>
	public int DuracionEnMilisegundos
	{
		get { return TiempoFin - TiempoInicio; }
	}
	
	public float DuracionEnSegundos{
		// Milliseconds to seconds; e.g. start 1000, end 1500 gives 0.5 s.
		get { return (TiempoFin - TiempoInicio) * 0.001f; }
	}
}
