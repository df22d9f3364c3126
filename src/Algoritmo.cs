/*
 * Advances a cellular traffic model one scheduled step at a time, keeping all per-segment state in
 * the columns of the Sim table so that it lasts between calls. A first call with iteracion -1
 * creates one Sim row per Tram row. Each later call reads every row, lets the segments that are
 * due move their vehicles, switch phase and take in arrivals, and then writes the row back.
 * Arrivals come either from a periodic 11-value profile or from the last cells of other segments,
 * weighted by the Rel lists; anything beyond a segment's lane count is carried in a backlog.
 * Helpers rebind the grid to whichever table they read, so that binding is shared state along with
 * the two array fields.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace ProjecteTFG
{
    class Algoritmo
    {
        /// <summary>
        /// Vehicles in each segment's final cell at the start of the current call.
        /// ObtencionEntradas drains it as other segments take those vehicles, so the same vehicles
        /// are never handed out twice in one call.
        /// </summary>
        int[] UltimosValores;
        /// <summary>
        /// Per-segment backlog of arrivals that exceeded the lane count. It is allocated only by
        /// the iteracion -1 call, so that call must come first, and it is kept across calls.
        /// </summary>
        int[] Embotellamientos;
        /// <summary>
        /// Sim columns used throughout: 0 phase flag, 1 steps counted in the current phase, 2 steps
        /// remaining, 3 comma-separated cell counts, 4 vehicles, 5 pedestrians, 6 and 7 vehicle
        /// totals recorded at phase switches, 8 last-cell count, 9 time left until the next step,
        /// 10 seconds per step, 11 a flag flipped on each step for types 3 and above, 12 the step
        /// counter that indexes the profiles.
        /// </summary>
        public DataTable Operaciones(DataTable Tram, DataTable Rel, DataTable Sim, DataGridView Parrilla, int iteracion, double Ts,int[] EntradasP, double[] Distancias)
        {
            int[] Entradas = EntradasP;
            if (iteracion == -1)
                Embotellamientos = new int[Tram.Rows.Count];
            Parrilla.DataSource = Sim;
            // Sized after binding the grid to Sim, so there is one slot per Sim row.
            UltimosValores = new int[Parrilla.RowCount];
            double Min, TiempoTramo;
            double[] Minimo = new double[Parrilla.RowCount];
            //-------Inicializar datos
            if (iteracion == -1)
            {
                int[] Celda;
                for (int Tramo = 0; Tramo < Tram.Rows.Count; Tramo++)
                {
                    // One cell per 5 units of the segment's distance; a distance under 5 gives an
                    // empty array, and CrearString throws on it.
                    Celda = new int[(Convert.ToInt32(Distancias[Tramo] / 5))];
                    Celda = Inicializar(Celda);
                    // Seconds per step at this segment's speed, stored both as the time left
                    // (column 9) and as the fixed step length (column 10).
                    TiempoTramo = CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5]));
                    // Column 2 is filled from Tram column 8, but the next line overwrites it
                    // through the grid, which relies on the binding showing the new row at once.
                    Sim.Rows.Add(false, 0, Convert.ToInt32((Convert.ToDouble(Tram.Rows[Tramo][8]) * 1000 / 5)), CrearString(Celda), 0, 0, 0,0,0, TiempoTramo, TiempoTramo, true, 0,0);
                    // The first phase lasts 15 seconds' worth of steps; at 36 km/h a step is 0.5
                    // s, which gives 30 steps.
                    Parrilla.Rows[Tramo].Cells[2].Value = Convert.ToInt32((15 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5]))));
                    Embotellamientos[Tramo] = 0;
                }
            }
            //------Iteraciones de juego
            else
            {
                for (int Fila = 0; Fila < Parrilla.RowCount; Fila++)
                {
                    // Snapshot taken before any segment moves, so every segment in this call draws
                    // on the last cells as they stood after the previous call.
                    UltimosValores[Fila] = Convert.ToInt32((Sim.Rows[Fila][8]));
                    // The smallest of these fixed step lengths is the time that this call
                    // advances.
                    Minimo[Fila] = Convert.ToDouble(Sim.Rows[Fila][10]);
                }
                for (int Tramo = 0; Tramo < Parrilla.RowCount; Tramo++)
                {
                    bool Rojo = Convert.ToBoolean(Sim.Rows[Tramo][0]);
                    // Convert.ToInt16 throws OverflowException for values above 32767.
                    int nTemporizado = Convert.ToInt16(Sim.Rows[Tramo][1]);
                    int Temporizado = Convert.ToInt16(Sim.Rows[Tramo][2]);
                    // Cells round-trip through the comma string built by CrearString.
                    int[] Celda = ((Sim.Rows[Tramo][3].ToString()).Split(',')).Select(x => int.Parse(x)).ToArray();
                    int TotalCoches = Convert.ToInt16(Sim.Rows[Tramo][4]);
                    int TotalPeatones = Convert.ToInt16(Sim.Rows[Tramo][5]);
                    int nVerde = Convert.ToInt32(Sim.Rows[Tramo][6]);
                    int nRojo = Convert.ToInt32(Sim.Rows[Tramo][7]);
                    int TipoSemaforo = Convert.ToInt32(Tram.Rows[Tramo][6]);
                    int ContadorSegundos = Convert.ToInt32(Sim.Rows[Tramo][12]);
                    TiempoTramo = Convert.ToDouble(Sim.Rows[Tramo][10]);
                    Min = Convert.ToDouble(Sim.Rows[Tramo][9]);
                    //------Las operaciones se calculan con el Tiempo Menor
                    if (Min <= Minimo.Min())
                    {
                        //-----Luego el temporizado que estaba verde pone en rojo si es mayor que 1 o si es un stop pasa a verde.(FASE 1)
                        if ((Temporizado >= 1 & Rojo) || TipoSemaforo == 0 || TipoSemaforo == 4)
                        {
                            nTemporizado++;
                            ContadorSegundos++;
                            if (TipoSemaforo != 4 && TipoSemaforo != 0)
                                Temporizado--;
                            TotalCoches = TotalCoches - UltimosValores[Tramo];
                            Celda[Celda.Length - 1] = 0;
                            // After this shift cell 0 still holds its old value, which is also
                            // copied into cell 1; that is why arrivals are assigned rather than
                            // added here.
                            Celda = DesplazarInt(Celda, "Verde", TotalCoches, Convert.ToInt32(Tram.Rows[Tramo][7]));
                            //Insertamos los coches provinientes de otros lados si es que hay.
                            Celda[0] = CalculoEntradaV(Tramo, Tram, Rel, Sim, Parrilla, ContadorSegundos, Entradas[Tramo]);
                            TotalCoches = Celda.Sum();
                            TotalPeatones = TotalPeatones + CalcularPeatones(Tramo, Tram, Sim, Parrilla, ContadorSegundos);
                        }
                        //-----Si el tiempo llega a 0 y el tramo es rojo, pasa a verde(FASE 2)
                        else if (Temporizado == 0 & Rojo)
                        {
                            Rojo = !Rojo;
                            ContadorSegundos++;
                            Celda[Celda.Length - 1] = 0;
                            Celda = DesplazarInt(Celda, "Verde", TotalCoches, Convert.ToInt32(Tram.Rows[Tramo][7]));
                            Celda[0] = CalculoEntradaV(Tramo, Tram, Rel, Sim, Parrilla, ContadorSegundos,Entradas[Tramo]);
                            TotalCoches = Celda.Sum();
                            TotalPeatones = TotalPeatones + CalcularPeatones(Tramo, Tram, Sim, Parrilla, ContadorSegundos);
                            // CalculoTiempoAR reads columns 1, 4 and 6 from Sim, which still hold
                            // pre-step values, because the row is written back only further down.
                            Temporizado = CalculoTiempoAR(Tramo, Rel, Sim, Tram, Parrilla);
                            nTemporizado = 0;
                            nVerde = TotalCoches;
                        }
                        //-----Mientras quede tiempo y el tramo no esté en rojo, se descuenta (FASE 3)
                        else if (Temporizado >= 1 && !Rojo)
                        {
                            ContadorSegundos++;
                            nTemporizado++;
                            Temporizado--;
                            Celda = DesplazarInt(Celda, "Rojo", TotalCoches, Convert.ToInt32(Tram.Rows[Tramo][7]));
                            Celda[0] = Celda[0] + CalculoEntradaV(Tramo, Tram, Rel, Sim, Parrilla, ContadorSegundos, Entradas[Tramo]);
                            TotalCoches = Celda.Sum();
                            TotalPeatones = 0;
                        }
                        else if (Temporizado == 0 && !Rojo)
                        {
                            ContadorSegundos++;
                            Celda = DesplazarInt(Celda, "Rojo", TotalCoches, Convert.ToInt32(Tram.Rows[Tramo][7]));
                            Celda[0] = Celda[0] + CalculoEntradaV(Tramo, Tram, Rel, Sim, Parrilla, ContadorSegundos, Entradas[Tramo]);
                            TotalCoches = Celda.Sum();
                            Temporizado = CalculoTiempoAV(Tramo, Rel, Sim, Tram, Parrilla);
                            if (Temporizado < 0)
                            {
                                Temporizado = Math.Abs(Temporizado);
                                Rojo = false;
                            }
                            else
                                Rojo = true;
                            nTemporizado = 0;
                            TotalPeatones = 0;
                            // Column 7 gets the total at this switch; the next CalculoTiempoAV
                            // call reads it.
                            nRojo = TotalCoches;
                        }
                        // The next due time is one step length minus the overshoot. Example: step
                        // 0.8, minimum 0.5, time left 0.3 gives 0.8 − (0.5 − 0.3) = 0.6.
                        Min = TiempoTramo - (Minimo.Min() - Min);
                        Sim.Rows[Tramo][0] = Rojo;
                        Sim.Rows[Tramo][1] = nTemporizado;
                        Sim.Rows[Tramo][2] = Temporizado;
                        Sim.Rows[Tramo][3] = CrearString(Celda);
                        Sim.Rows[Tramo][4] = TotalCoches;
                        Sim.Rows[Tramo][5] = TotalPeatones;
                        Sim.Rows[Tramo][6] = nVerde;
                        Sim.Rows[Tramo][7] = nRojo;
                        Sim.Rows[Tramo][9] = Min;
                        Sim.Rows[Tramo][12] = ContadorSegundos;
                        if (Convert.ToInt16(Tram.Rows[Tramo][6]) >= 3)
                            Sim.Rows[Tramo][11] = !Convert.ToBoolean(Sim.Rows[Tramo][11]);
                    }
                    else
                    {
                        // Not due yet, so only time passes.
                        Min = Min - Minimo.Min();//Se le resta al dato el mínimo
                        Sim.Rows[Tramo][9] = Min;
                    }
                }
                // Once every segment has moved, the last-cell counts are saved in column 8; the
                // next call's snapshot reads them.
                for (int Fila = 0; Fila < Parrilla.RowCount; Fila++)
                {
                    int[] Celda = ((Sim.Rows[Fila][3].ToString()).Split(',')).Select(x => int.Parse(x)).ToArray();
                    Sim.Rows[Fila][8] = Celda.Last();

                }
            }
            // The same Sim object, modified in place.
            return Sim;
        }
        /// <summary>
        /// Holding length in steps: the steps spent flowing (column 1) scaled by column 6 over
        /// column 4, with a ratio of 1 when column 4 is 0, then clamped between 20 and 30 seconds'
        /// worth. At 0.5 s steps the limits are 40 and 60, so 50 steps with a ratio of 10/20 gives
        /// 25, which is raised to 40.
        /// </summary>
        int CalculoTiempoAR(int Tramo, DataTable Rel, DataTable Sim, DataTable Tram, DataGridView Parrilla)
        {
            Parrilla.DataSource = Sim;
            int TotalAV, TotalAR, Resultado;
            double Ratio;
            int Mínimo = Convert.ToInt32(20 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])));
            TotalAV = Convert.ToInt32(Sim.Rows[Tramo][4]);
            TotalAR = Convert.ToInt32(Sim.Rows[Tramo][6]);
            if (TotalAV == 0)
                Ratio = 1;
            else
                Ratio = Convert.ToDouble(TotalAR) / TotalAV;
            Resultado = Convert.ToInt32(Convert.ToInt16(Parrilla.Rows[Tramo].Cells[1].Value) * Ratio);
            if (Resultado * CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])) > 30)
                Resultado = Convert.ToInt32(30 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])));
            else if (Resultado < Mínimo)
                Resultado = Mínimo;
            return Resultado;
        }
        /// <summary>
        /// Chooses the next phase after holding. A negative Decision is returned unchanged as a
        /// wait. Any other result gives the steps held (column 1) scaled by column 7 over column 4,
        /// clamped between 30 and 45 seconds' worth, which is 60 to 90 steps at 0.5 s. The grid is
        /// left bound to Rel.
        /// </summary>
        int CalculoTiempoAV(int Tramo, DataTable Rel, DataTable Sim, DataTable Tram, DataGridView Parrilla)
        {
            Parrilla.DataSource = Rel;
            int TotalAV, TotalAR, Resultado;
            double Ratio;
            int[] Resultados = ObtenerIncompatibilidades(Rel, Sim, Tramo);
            int Mínimo = Convert.ToInt32(30 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])));
            int Desicion = Decision(Resultados, Sim, Tram,Tramo);
            TotalAV = Convert.ToInt32(Sim.Rows[Tramo][4]);
            TotalAR = Convert.ToInt32(Sim.Rows[Tramo][7]);
            if (Desicion < 0)
            {
                return Desicion;
            }
            else if (Desicion == 1 || Resultados.Sum() == 0)
            {
                if (TotalAV == 0)
                    Ratio = 1;
                else
                    Ratio = Convert.ToDouble(TotalAR) / TotalAV;
                Resultado = Convert.ToInt32(Convert.ToInt16(Sim.Rows[Tramo][1]) * Ratio);
                if (Resultado * CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])) > 45)
                    Resultado = Convert.ToInt32(45 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])));
                else if (Resultado < Mínimo)
                    Resultado = Mínimo;
                return Resultado;
            }
            else
            {
                TotalAV = Convert.ToInt32(Sim.Rows[Tramo][4]);
                TotalAR = Convert.ToInt32(Sim.Rows[Tramo][7]);
                if (TotalAV == 0)
                    Ratio = 1;
                else
                    Ratio = Convert.ToDouble(TotalAR) / TotalAV;
                Resultado = Convert.ToInt32(Convert.ToInt16(Sim.Rows[Tramo][1]) * Ratio);
                if (Resultado * CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])) > 45)
                    Resultado = Convert.ToInt32(45 / CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5])));
                else if (Resultado < Mínimo)
                    Resultado = Mínimo;
                return Resultado;
            }
        }
        /// <summary>
        /// Marks with 1 each segment that feeds a shared destination together with Tramo. For every
        /// other Rel row whose list gives Tramo a weight above 0 other than 100, all segments with
        /// such a weight in that row are marked, Tramo included. Example: if only row 2, "0,40,60",
        /// qualifies for Tramo 1, the result is [0,1,1]. Each list needs one entry per Rel row.
        /// </summary>
        int[] ObtenerIncompatibilidades(DataTable Rel, DataTable Sim,int Tramo)
        {
            double[] Incompatibilidades;
            int[] Resultado = new int[Rel.Rows.Count];
            for (int i = 0; i < Rel.Rows.Count; i++)
            {
                Resultado[i] = 0;
            }
            for (int Destino = 0; Destino < Rel.Rows.Count; Destino++)
            {
                Incompatibilidades = ((Rel.Rows[Destino][1].ToString()).Split(',')).Select(x => double.Parse(x)).ToArray();
                if (Tramo != Destino && Incompatibilidades[Tramo] != 100 && Incompatibilidades[Tramo] > 0)
                {
                    for (int Origen = 0; Origen < Rel.Rows.Count; Origen++)
                    {
                        if (Incompatibilidades[Origen] != 100 && Incompatibilidades[Origen] > 0)
                            Resultado[Origen] = 1;
                        else if (Resultado[Origen] != 1)
                        {
                            Resultado[Origen] = 0;
                        }
                    }
                }
            }
            return Resultado;
        }
        /// <summary>
        /// Returns 1 when no marked segment is flowing (column 0 true) and this segment's load is
        /// the highest among the marked holding segments. Load is vehicles over capacity, where
        /// capacity is Tram column 8 × 1000 / 5 cells times the lanes. Otherwise it returns minus
        /// the remaining steps of the first marked flowing segment, converted to this segment's
        /// step length, or 0 if none is flowing.
        /// </summary>
        int Decision(int[] Resultado, DataTable Sim, DataTable Tram,int Tramo)
        {
            double[] Compensación = new double[Sim.Rows.Count];
            int Longitud;
            int Bandera = 1;
            int Totales;
            int ConterAR = 0;
            bool Color; double T1, T2;
            for (int Fila = 0; Fila < Resultado.Length; Fila++)
            {
                Longitud = Convert.ToInt32((Convert.ToDouble(Tram.Rows[Fila][8]) * 1000 * Convert.ToInt32(Tram.Rows[Fila][7])) / 5);
                Color = Convert.ToBoolean(Sim.Rows[Fila][0]);
                Totales = Convert.ToInt32(Sim.Rows[Fila][4]);
                if (Resultado[Fila] == 1 && !Color)
                {
                    try
                    {
                        // Division in doubles, so a zero capacity yields infinity or NaN rather
                        // than an exception.
                        Compensación[Fila] = Convert.ToDouble(Totales) / Longitud;
                    }
                    catch
                    {
                    }
                }
                else if (Resultado[Fila] == 1 & Color)
                {
                    Bandera = 0;
                }
            }
            //------Si el valor es el mayor activamos los coches de la vía actual en verde
            if (Compensación[Tramo] == Compensación.Max() && Bandera == 1)
            {
                return 1;
            }
            else
            {
                for (int Fila = 0; Fila < Resultado.Length; Fila++)
                {
                    Color = Convert.ToBoolean(Sim.Rows[Fila][0]);
                    ConterAR = Convert.ToInt32(Sim.Rows[Fila][2]);
                    if (Color && Resultado[Fila] == 1)
                    {
                        T1 = CalcularTiempo(Convert.ToDouble(Tram.Rows[Tramo][5]));
                        T2 = CalcularTiempo(Convert.ToDouble(Tram.Rows[Fila][5]));
                        // Example: 20 steps left at 0.5 s each against this segment's 0.25 s step
                        // gives 20 × 0.5 / 0.25 = 40, returned as −40.
                        ConterAR = (int)(ConterAR * T2 / T1);
                        return -ConterAR;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// "Rojo" compacts the cells from the end: each cell below nCarriles pulls vehicles from
        /// the cell before it, up to the lane count. Each vehicle moves at most one cell per call,
        /// and the last cell is never emptied. Example with nCarriles 2: [1,1,0] becomes [1,0,1]
        /// and then [0,1,1]. "Verde" shifts every cell one place toward the end, dropping the last
        /// count and leaving cell 0 as it was. The array is changed in place.
        /// </summary>
        int[] DesplazarInt(int[] Vector, string Color, int Vehiculos,int nCarriles)
        {
            int Resto;
            //-----Desplazamiento de coches en la fila semáforo
            if (Color == "Rojo")
            {
                for (int i = Vector.Length - 1; i > 0; i--)
                {
                    if (Vector[i] < nCarriles)
                    {
                        Resto = nCarriles - Vector[i];
                        if (Resto > Vector[i - 1])
                        {
                            Vector[i] = Vector[i] + Vector[i - 1];
                            Vector[i - 1] = 0;
                        }
                        else if (Resto <= Vector[i - 1])
                        {
                            Vector[i] = nCarriles;
                            Vector[i - 1] = Vector[i - 1] - Resto;
                        }
                    }
                }
            }
            //-----Desplazamiento de posiciones de coche menrse en caso de que esté verde
            else if (Color == "Verde")
            {
                for (int i = Vector.Length - 1; i > 0; i--)
                {
                    Vector[i] = Vector[i - 1];
                }
            }
            return Vector;
        }
        /// <summary>
        /// Equals 18 divided by the speed, which is the seconds needed to cover 5 metres at Vel_KMH
        /// km/h. A speed of 36 gives 0.5, and a speed of 0 gives infinity.
        /// </summary>
        public double CalcularTiempo(double Vel_KMH)
        {
            return Math.Pow(((Vel_KMH * 1000) / 18000), -1);
        }
        /// <summary>
        /// Vehicles entering cell 0 this step. With EntradasP 1 they come from the profile in Tram
        /// column 9, written as "code,parameter,parameter" (1 normal, 2 falling ramp, 2.5 rising
        /// ramp, 3 constant) and indexed by the step counter modulo 11; an unknown code yields 0.
        /// Otherwise they are taken from the last cells of segments whose column 0 is true or whose
        /// column 1 is 0, weighted by this segment's Rel list.
        /// </summary>
        int CalculoEntradaV(int Tramo, DataTable Tram, DataTable Rel, DataTable Sim, DataGridView Parrilla, int iteracion,int EntradasP)
        {
            int[] CalculoEntrada = new int[11];
            int Diferencia = 0;
            int Resultado = 0;
            int nCarriles = Convert.ToInt32((Tram.Rows[Tramo][7]));
            switch(EntradasP)
            {
                case 1:
                    {
                        double[] Entrada;
                        Parrilla.DataSource = Tram;
                        Entrada = ((Tram.Rows[Tramo][9].ToString()).Split(',')).Select(x => double.Parse(x)).ToArray();
                        switch (Entrada[0])
                        {
                            case 1:
                                {
                                    CalculoEntrada = DistribucionNormal(Entrada[1], Entrada[2], 10);
                                }
                                break;
                            case 2:
                                {
                                    CalculoEntrada = DistribucionEnRampa(Entrada[1], 10, false);
                                }
                                break;
                            case 2.5:
                                {
                                    CalculoEntrada = DistribucionEnRampa(Entrada[1], 10, true);
                                }
                                break;
                            case 3:
                                {
                                    CalculoEntrada = DistribucionConstante(Entrada[1], 10);
                                }
                                break;
                        }
                        Resultado = CalculoEntrada[iteracion % 11];
                    }
                    break;
                default:
                    {
                        int Sum = 0;
                        double[] Salidas;
                        Parrilla.DataSource = Rel;
                        Salidas = ((Rel.Rows[Tramo][1].ToString()).Split(',')).Select(x => double.Parse(x)).ToArray();
                        Parrilla.DataSource = Sim;
                        for (int i = 0; i < Salidas.Length; i++)
                        {
                            // Sim rows are indexed by position in the Rel list, so the list must
                            // not be longer than the Sim table.
                            if (Convert.ToBoolean(Sim.Rows[i][0]) || (!Convert.ToBoolean(Sim.Rows[i][0]) && Convert.ToInt32(Sim.Rows[i][1]) == 0))
                            {
                                Sum = Sum + ObtencionEntradas(Tramo, i, Salidas);
                            }
                        }
                        Resultado = Sum;
                    }
                    break;
            }
                // Clamps the result to the lane count using the backlog: a surplus is added to
                // Embotellamientos and a shortfall is filled from it. Example with 2 lanes and a
                // backlog of 3: 0 arrivals give 2 and leave 1; 5 arrivals give 2 and raise the
                // backlog by 3.
                if (Resultado < nCarriles)
                    {
                        Diferencia = nCarriles - Resultado;
                        if (Embotellamientos[Tramo] > Diferencia)
                        {
                            Resultado = nCarriles;
                            Embotellamientos[Tramo] -= Diferencia;
                        }
                        else
                        {
                            Resultado += Embotellamientos[Tramo];
                            Embotellamientos[Tramo] = 0;
                        }
                    }
                    else
                    {
                        Diferencia = Resultado - nCarriles;
                        Resultado = nCarriles;
                        Embotellamientos[Tramo] += Diferencia;
                    }
                return Resultado;
                //-------Entrada por la variable cogiendo los vehiculos de las salidas de las demás
                }
                /// <summary>
                /// Pedestrians arriving this step, from the profile in Tram column 11 read through
                /// the grid. It uses the same codes and modulo-11 indexing as CalculoEntradaV and
                /// rebinds the grid to Sim before returning.
                /// </summary>
                int CalcularPeatones(int Tramo, DataTable Tram, DataTable Sim, DataGridView Parrilla, int iteracion)
                {
                    double[] PuertaVerde;
                    int[] CalculoPeatones = new int[11];
                    Parrilla.DataSource = Tram;
                    PuertaVerde = ((Parrilla.Rows[Tramo].Cells[11].Value.ToString()).Split(',')).Select(x => double.Parse(x)).ToArray();
                    switch (PuertaVerde[0])
                    {
                        case 1:
                            {
                                CalculoPeatones = DistribucionNormal(PuertaVerde[1], PuertaVerde[2], 10);
                            }
                            break;
                        case 2:
                            {
                                CalculoPeatones = DistribucionEnRampa(PuertaVerde[1], 10, false);
                            }
                            break;
                        case 2.5:
                            {
                                CalculoPeatones = DistribucionEnRampa(PuertaVerde[1], 10, true);
                            }
                            break;
                        case 3:
                            {
                                CalculoPeatones = DistribucionConstante(PuertaVerde[1], 10);
                            }
                            break;
                    }
                    Parrilla.DataSource = Sim;
                    return CalculoPeatones[iteracion % 11];

                }
        /// <summary>
        /// Builds tiempo + 1 values (11 for the callers) at points running from Media + 4σ down to
        /// Media − 6σ, because 11 / 2 is integer division and gives 5. Each value is the normal
        /// density at that point times the point, rounded. Example: Media 10 and σ 2 at the centre
        /// give 0.1995 × 10 ≈ 2.
        /// </summary>
        int[] DistribucionNormal(double Media, double Desviacion, int tiempo)
        {
            tiempo = tiempo + 1;
            int[] Vector = new int[tiempo];
            double[] Valores = new double[tiempo];
            double Evaluar;
            for (int i = 1; i <= tiempo; i++)
            {
                Valores[i - 1] = (Media - (i - tiempo / 2) * Desviacion);
                Evaluar = ((1 / (Desviacion * Math.Sqrt(2 * Math.PI))) * Math.Pow(Math.E, -0.5 * Math.Pow(((Valores[i - 1] - Media) / Desviacion), 2)));
                Vector[i - 1] = (int)Math.Round(Evaluar * Valores[i - 1]);
            }
            return Vector;
        }
        /// <summary>
        /// Builds tiempo + 1 values that fall linearly from 2 × Media to 0, or rise from 0 when
        /// Sentido is true, so they average Media. Example: Media 5 and tiempo 10, rising, give 0,
        /// 1, 2, … 10.
        /// </summary>
        int[] DistribucionEnRampa(double Media, int tiempo,bool Sentido)
        {
            int[] Vector = new int[tiempo+1];
            double[] Valores = new double[tiempo + 1];
            double Evaluar;
            for (int i = 1; i <= tiempo + 1; i++)
            {
                if(Sentido)
                    Evaluar = 2 * (Media / tiempo) * (i-1);
                else
                    Evaluar = 2 * Media / tiempo * (tiempo - (i-1));
                Vector[i - 1] = (int)Math.Round(Evaluar);
            }
            return Vector;
        }
        /// <summary>
        /// tiempo + 1 copies of Media truncated toward zero, so 3.7 gives 3.
        /// </summary>
        int[] DistribucionConstante(double Media, int tiempo)
        {
            int[] Vector = new int[tiempo+1];
            for (int i = 1; i <= tiempo+1; i++)
            {
                Vector[i - 1] = (int)Media;
            }
            return Vector;
        }
        int[] Inicializar(int[] Celda)
        {
            for (int i = 0; i < Celda.Length; i++)
            {
                Celda[i] = 0;
            }
            return Celda;
        }
        /// <summary>
        /// Joins the counts with commas in the format Operaciones parses back. An empty array makes
        /// Last() throw InvalidOperationException.
        /// </summary>
        string CrearString(int[] Celda)
        {
            string Resultado = "";
            for (int i = 0; i < Celda.Length - 1; i++)
            {
                Resultado = Resultado + Celda[i].ToString() + ",";
            }
            Resultado = Resultado + Celda.Last().ToString();
            return Resultado;
        }
        /// <summary>
        /// Takes Importancia[i] percent of segment i's last-cell count, rounding halves to even (50
        /// % of 3 gives 2, and of 5 also gives 2). The amount is removed from UltimosValores, so
        /// later takers share only what is left.
        /// </summary>
        int ObtencionEntradas(int Tramo, int i,double[] Importancia )
        {
            int Entradas = (int)Math.Round(Importancia[i]/100 * UltimosValores[i]);
            UltimosValores[i] = UltimosValores[i] - Entradas;
            return Entradas;
        }
    }
}
