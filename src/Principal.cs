/*
 * Reads a crossing from an XML file, builds one simulation row per road section and redraws the
 * grid each time the timer advances the simulation. The constructor only wires events: on Load,
 * Cargar reads the Tram and Rel tables, adds the fourteen Sim columns, derives the per-section
 * arrays and the tick length Ts, then runs an initial Operaciones call with Iteracion still at -1.
 * Only then does the timer start, and every tick calls Paso, which raises Iteracion and calls
 * Operaciones again on the same shared tables and arrays.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ProjecteTFG
{
    //-----Ventana principal: lee el cruce, crea la tabla Sim y avanza la simulación con el reloj
    class Principal : Form
    {
        internal DataGridView Parrilla = new DataGridView();
        /// <summary>
        /// Only Sim exists at construction; Tram and Rel stay null until Cargar has run, so Paso
        /// must not be called first.
        /// </summary>
        internal DataTable Tram, Rel, Sim = new DataTable("Sim");
        internal int[] EntradasP;
        internal double[] Distancias;
        internal double Ts;
        /// <summary>
        /// Starts at -1 so the call in Cargar receives -1 and the first Paso receives 0.
        /// </summary>
        internal int Iteracion = -1;
        Timer Reloj = new Timer();
        Algoritmo Algoritmo = new Algoritmo();
        string Cruce;

        public Principal(string Cruce)
        {
            this.Cruce = Cruce;
            Text = "ProjecteTFG - " + Cruce;
            Width = 1000;
            Parrilla.Dock = DockStyle.Fill;
            Parrilla.AllowUserToAddRows = false;
            Controls.Add(Parrilla);
            // Cargar has to finish before the timer starts, because Paso depends on the tables and
            // on the interval that Cargar sets.
            Load += (s, e) => { Cargar(); Reloj.Start(); };
            Reloj.Tick += (s, e) => Paso();
        }

        internal void Cargar()
        {
            DataSet Datos = new DataSet();
            Datos.ReadXml(Cruce);
            Tram = Datos.Tables["Tram"];
            Rel = Datos.Tables["Rel"];
            // Column order matters: the tests read and write Sim cells by index, so Nombres and
            // Tipos must stay aligned with each other and with that order. Calling Cargar a second
            // time would add the same column names again, which DataTable rejects.
            string[] Nombres = { "Rojo", "nTemporizado", "Temporizado", "Celda", "TotalCoches", "TotalPeatones", "nVerde", "nRojo", "UltimosValores", "Min", "TiempoTramo", "Intermitente", "ContadorSegundos", "Embotellamientos" };
            Type[] Tipos = { typeof(bool), typeof(int), typeof(int), typeof(string), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(double), typeof(double), typeof(bool), typeof(int), typeof(int) };
            for (int Columna = 0; Columna < Nombres.Length; Columna++)
                Sim.Columns.Add(Nombres[Columna], Tipos[Columna]);
            DataRow[] Filas = Tram.Rows.Cast<DataRow>().ToArray();
            // Multiplies column 8 by 1000, so the sample value 0.1 becomes 100.
            Distancias = Filas.Select(Fila => Convert.ToDouble(Fila[8]) * 1000).ToArray();
            // Flags with 1 each section whose column 9 is not empty.
            EntradasP = Filas.Select(Fila => Fila[9].ToString() == "" ? 0 : 1).ToArray();
            // Uses the fastest section's time per cell as the tick, e.g. CalcularTiempo(50) = 0.36
            // s.
            Ts = Filas.Min(Fila => Algoritmo.CalcularTiempo(Convert.ToDouble(Fila[5])));
            // The interval is truncated to whole milliseconds: 0.36 s gives 360.
            Reloj.Interval = (int)(Ts * 1000);
            Algoritmo.Operaciones(Tram, Rel, Sim, Parrilla, Iteracion, Ts, EntradasP, Distancias);
            Parrilla.DataSource = Sim;
        }

        internal void Paso()
        {
            Iteracion++;
            Algoritmo.Operaciones(Tram, Rel, Sim, Parrilla, Iteracion, Ts, EntradasP, Distancias);
            Parrilla.DataSource = Sim;
        }
    }
}
