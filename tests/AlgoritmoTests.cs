/*
 * Runs the window against the sample crossing, or against a copy edited in memory, and checks the
 * Sim table after a chosen number of steps. Abrir calls Cargar directly and never shows the form,
 * so no timer runs and each test advances the simulation only through Paso. Checks read Sim cells
 * by column index, and some tests write state straight into Sim before the next step.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ProjecteTFG
{
    //-----Cada prueba abre la ventana con el cruce de ejemplo (o una variante) y avanza como su reloj
    public class AlgoritmoTests
    {
        static string Ejemplo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cruce.xml");

        /// <summary>
        /// When an editing callback is given, it edits the loaded tables and saves them to a
        /// temporary file. XmlWriteMode.WriteSchema keeps the column types so that ReadXml in
        /// Cargar reads them back unchanged.
        /// </summary>
        static Principal Abrir(Action<DataTable, DataTable> Cambiar = null)
        {
            string Cruce = Ejemplo;
            if (Cambiar != null)
            {
                DataSet Datos = new DataSet();
                Datos.ReadXml(Ejemplo);
                Cambiar(Datos.Tables["Tram"], Datos.Tables["Rel"]);
                Cruce = Path.GetTempFileName();
                Datos.WriteXml(Cruce, XmlWriteMode.WriteSchema);
            }
            Principal Ventana = new Principal(Cruce);
            Ventana.Cargar();
            return Ventana;
        }

        static void Pasos(Principal Ventana, int Cuantos)
        {
            for (int i = 0; i < Cuantos; i++)
                Ventana.Paso();
        }

        static object Dato(Principal Ventana, int Tramo, int Columna) => Ventana.Sim.Rows[Tramo][Columna];

        /// <summary>
        /// Parses column 3, a comma-separated list with one car count per cell, into an array.
        /// </summary>
        static int[] Celda(Principal Ventana, int Tramo) => Dato(Ventana, Tramo, 3).ToString().Split(',').Select(int.Parse).ToArray();

        [Fact]
        public void Inicio_MuestraSimYElRelojAvanza()
        {
            // This is the only test that goes through Load and the real timer. It pumps messages
            // until two ticks have run or ten seconds have passed.
            using (Principal Ventana = new Principal(Ejemplo))
            {
                Ventana.Show();
                Stopwatch Espera = Stopwatch.StartNew();
                while (Ventana.Iteracion < 2 && Espera.ElapsedMilliseconds < 10000)
                    Application.DoEvents();
                Assert.True(Ventana.Iteracion >= 2);
                Assert.Same(Ventana.Sim, Ventana.Parrilla.DataSource);
                Assert.Equal(6, Ventana.Parrilla.RowCount);
            }
        }

        [Fact]
        public void Inicializar_UnaFilaPorTramo()
        {
            Principal Ventana = Abrir();
            Assert.Equal(6, Ventana.Sim.Rows.Count);
            Assert.Equal(new int[20], Celda(Ventana, 0));   // 100 m en celdas de 5 m
            Assert.Equal(42, Dato(Ventana, 0, 2));           // 15 s / 0,36 s
            Assert.Equal(new int[10], Celda(Ventana, 2));    // 50 m
            Assert.Equal(25, Dato(Ventana, 2, 2));           // 15 s / 0,6 s
            Assert.Equal(0.6, Dato(Ventana, 2, 9));
            Assert.Equal(0.6, Dato(Ventana, 2, 10));
        }

        [Fact]
        public void Paso_FasesDelSemaforoYCochesCeldaACelda()
        {
            Principal Ventana = Abrir();
            // After 42 steps the initial 42-step countdown reaches 0. The cars that have entered
            // section 0 are expected to total 16.
            Pasos(Ventana, 42);   // rojo: los coches se acumulan al final
            Assert.Equal(false, Dato(Ventana, 0, 0));
            Assert.Equal(0, Dato(Ventana, 0, 2));
            Assert.Equal(16, Dato(Ventana, 0, 4));
            Assert.Equal(2, Dato(Ventana, 0, 8));
            Pasos(Ventana, 1);    // fin del rojo: verde de 30 s
            Assert.Equal(true, Dato(Ventana, 0, 0));
            // 30 s / 0.36 s = 83.3, rounded to 83 steps.
            Assert.Equal(83, Dato(Ventana, 0, 2));
            int[] Antes = Celda(Ventana, 0);
            Pasos(Ventana, 1);    // verde: todo avanza una celda y sale la última
            // The array is expected to shift right by one cell: an empty cell enters at the front
            // and the last cell leaves. Section 0's total drops from 16 to 14, so the last cell
            // held 2 cars.
            Assert.Equal(new[] { 0 }.Concat(Antes.Take(19)), Celda(Ventana, 0));
            Assert.Equal(14, Dato(Ventana, 0, 4));
            Assert.Equal(82, Dato(Ventana, 0, 2));
            Pasos(Ventana, 83);   // fin del verde: rojo de 20 s
            Assert.Equal(false, Dato(Ventana, 0, 0));
            // 20 s / 0.36 s = 55.6, rounded to 56 steps.
            Assert.Equal(56, Dato(Ventana, 0, 2));
        }

        [Fact]
        public void Paso_TramoLentoSeActualizaMenos()
        {
            Principal Ventana = Abrir();
            Pasos(Ventana, 4);
            // Four steps cover 1.44 s. That fits 4 updates of 0.36 s, 3 of 0.45 s (1.35 s) and 2
            // of 0.6 s (1.2 s).
            Assert.Equal(4, Dato(Ventana, 0, 12));   // 50 km/h: cada 0,36 s
            Assert.Equal(3, Dato(Ventana, 3, 12));   // 40 km/h: cada 0,45 s
            Assert.Equal(2, Dato(Ventana, 2, 12));   // 30 km/h: cada 0,6 s
        }

        [Fact]
        public void Entradas_SegunDistribucion()
        {
            // Sets the same entry values in columns 5 to 7 of sections 0 to 4. Setting column 9 of
            // section 4 makes its EntradasP flag 1, and its total is expected to stay 0
            // throughout.
            Principal Ventana = Abrir((Tram, Rel) =>
            {
                for (int Tramo = 0; Tramo < 5; Tramo++)
                {
                    Tram.Rows[Tramo][5] = 50;
                    Tram.Rows[Tramo][6] = 1;
                    Tram.Rows[Tramo][7] = 10;
                }
                Tram.Rows[4][9] = "7,3";
            });
            Pasos(Ventana, 1);
            Assert.Equal(new[] { 0, 4, 0, 1, 0 }, Enumerable.Range(0, 5).Select(Tramo => Dato(Ventana, Tramo, 4)).Cast<int>());
            Pasos(Ventana, 10);   // un ciclo de 11 valores de cada distribución
            Assert.Equal(new[] { 4, 22, 22, 11, 0 }, Enumerable.Range(0, 5).Select(Tramo => Dato(Ventana, Tramo, 4)).Cast<int>());

            Principal Ejemplo = Abrir();
            Pasos(Ejemplo, 1);
            Assert.Equal(1, Dato(Ejemplo, 1, 4));   // entran 4, pero solo tiene un carril
            Pasos(Ejemplo, 10);
            Assert.Equal(11, Dato(Ejemplo, 1, 4));  // los que no cupieron entran en los pasos siguientes
        }

        [Fact]
        public void Entradas_DesdeOtrosTramos()
        {
            Principal Ventana = Abrir((Tram, Rel) =>
            {
                Rel.Rows[4][1] = "50,0,0,0,0,0";
                Rel.Rows[5][1] = "0,0,100,0,0,0";
                Tram.Rows[4][7] = 10;
            });
            // Overwrites all 14 columns of section 0 in Sim order: green, 50 steps remaining, 4
            // cars in the last cell, and a total of 4.
            Ventana.Sim.Rows[0].ItemArray = new object[] { true, 0, 50, string.Join(",", new int[19]) + ",4", 4, 0, 0, 0, 4, 0.36, 0.36, true, 0, 0 };
            Pasos(Ventana, 1);
            Assert.Equal(0, Dato(Ventana, 0, 4));
            // Rel row 4 holds a comma-separated list with one value per section, so the 50 in the
            // first position sends half of section 0's 4 outgoing cars to the first cell of
            // section 4.
            Assert.Equal(2, Celda(Ventana, 4)[0]);   // 50 % de los 4 que salen
        }

        [Fact]
        public void Peatones_CrecenEnVerdeYVuelvenACeroEnRojo()
        {
            Principal Ventana = Abrir();
            // Forces green with two steps left, so the light is expected to turn red on the fourth
            // step.
            Ventana.Sim.Rows[0][0] = true;
            Ventana.Sim.Rows[0][2] = 2;
            foreach (int Peatones in new[] { 1, 2, 3, 0 })
            {
                Pasos(Ventana, 1);
                Assert.Equal(Peatones, Dato(Ventana, 0, 5));
            }
        }

        [Fact]
        public void Tiempos_RojoEntre20y30Segundos()
        {
            Principal Ventana = Abrir();
            foreach (int Tramo in new[] { 0, 1, 4 })
            {
                // A remaining count of 0 makes these sections change phase on the next Paso, so
                // each new red time comes from the column 1, 4 and 6 values set below.
                Ventana.Sim.Rows[Tramo][0] = true;
                Ventana.Sim.Rows[Tramo][2] = 0;
            }
            // 84 steps · 0.36 s = 30.24 s of green.
            Ventana.Sim.Rows[0][1] = 84;
            Ventana.Sim.Rows[4][1] = 10;
            Ventana.Sim.Rows[1][1] = 80;
            Ventana.Sim.Rows[1][4] = 4;
            Ventana.Sim.Rows[1][6] = 3;   // 3/4 de los coches del rojo anterior
            Pasos(Ventana, 1);
            Assert.Equal(83, Dato(Ventana, 0, 2));   // 30,2 s de verde: 30 s de rojo
            Assert.Equal(56, Dato(Ventana, 4, 2));   // 3,6 s: 20 s
            Assert.Equal(60, Dato(Ventana, 1, 2));   // 80 · 3/4 = 60 (21,6 s)
        }

        [Fact]
        public void Tiempos_VerdeEntre30y45Segundos()
        {
            Principal Ventana = Abrir();
            foreach (int Tramo in new[] { 0, 4 })
            {
                // Both sections are set at the end of a red phase: section 0 with 83 steps, and
                // section 4 with 100 steps, which is 36 s.
                Ventana.Sim.Rows[Tramo][1] = Tramo == 0 ? 83 : 100;
                Ventana.Sim.Rows[Tramo][2] = 0;
            }
            Ventana.Sim.Rows[0][4] = 2;
            Ventana.Sim.Rows[0][7] = 4;   // el doble de coches que en el verde anterior
            Pasos(Ventana, 1);
            Assert.Equal(true, Dato(Ventana, 0, 0));
            // Twice the previous green would be 166 steps. This is expected to cap at 45 s, and 45
            // / 0.36 = 125 steps.
            Assert.Equal(125, Dato(Ventana, 0, 2));
            Assert.Equal(true, Dato(Ventana, 4, 0));
            Assert.Equal(100, Dato(Ventana, 4, 2));   // 36 s
        }

        [Fact]
        public void Tiempos_EsperaAlTramoIncompatibleQueFluye()
        {
            Principal Ventana = Abrir();
            Pasos(Ventana, 43);
            Assert.Equal(true, Dato(Ventana, 0, 0));
            Assert.Equal(false, Dato(Ventana, 1, 0));   // Sur espera el verde de Norte
            // Sur's remaining count is expected to equal Norte's 83-step green, and Sur turns
            // green only on the step where Norte turns red.
            Assert.Equal(83, Dato(Ventana, 1, 2));
            Pasos(Ventana, 83);
            Assert.Equal(false, Dato(Ventana, 1, 0));
            Pasos(Ventana, 1);
            Assert.Equal(false, Dato(Ventana, 0, 0));
            Assert.Equal(true, Dato(Ventana, 1, 0));

            // Changes Rel row 5 to a second distribution list. Sur is still expected to wait for
            // Norte.
            Principal DosSalidas = Abrir((Tram, Rel) => Rel.Rows[5][1] = "0,50,100,0,0,0");
            Pasos(DosSalidas, 43);   // Sur comparte con Norte la salida A, aunque no la B
            Assert.Equal(true, Dato(DosSalidas, 0, 0));
            Assert.Equal(false, Dato(DosSalidas, 1, 0));
        }

        [Fact]
        public void SinSemaforo_SiempreFluyen()
        {
            // Sets column 5 of every section to 50 and checks column 11, the Intermitente flag.
            // Sections 2 and 3 are expected to be false after the first step and every section
            // true after the second.
            Principal Ventana = Abrir((Tram, Rel) =>
            {
                foreach (DataRow Fila in Tram.Rows)
                    Fila[5] = 50;
            });
            Pasos(Ventana, 1);
            Assert.Equal(new[] { true, true, false, false, true, true }, Enumerable.Range(0, 6).Select(Tramo => Dato(Ventana, Tramo, 11)).Cast<bool>());
            Pasos(Ventana, 1);
            Assert.Equal(new[] { true, true, true, true, true, true }, Enumerable.Range(0, 6).Select(Tramo => Dato(Ventana, Tramo, 11)).Cast<bool>());
            // Section 3 is expected to have a car in each of its first two cells after two steps.
            Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, Celda(Ventana, 3));
            foreach (int Tramo in new[] { 3, 5 })
            {
                Assert.Equal(42, Dato(Ventana, Tramo, 2));
                Assert.Equal(2, Dato(Ventana, Tramo, 1));
            }
            Assert.Equal(40, Dato(Ventana, 2, 2));   // el de tipo 3 sí tiene semáforo
        }

        [Fact]
        public void CalcularTiempo_SegundosPorCelda()
        {
            Assert.Equal(0.5, new Algoritmo().CalcularTiempo(36));
            // Ts is the smallest CalcularTiempo over the sections. The expected 18 / 50 matches
            // CalcularTiempo(36) = 0.5, that is 18 / 36.
            Assert.Equal(18.0 / 50, Abrir().Ts);
        }
    }
}
