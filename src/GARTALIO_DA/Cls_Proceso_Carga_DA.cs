/*
 * Moves electronic documents through load stages. Documents read from files are written to the
 * intermediate tbl_inter_* tables, and their headers move along FLAG_CARGA 1, then 2, then 3.
 * Facturador tables (tbl_fact_*) are read while FLAG_CARGA is '0'; they are then marked '1', or
 * for guides copied into the tbl_cpe_* guide tables. Insertion builds one compound statement: each
 * target table's columns are read once, entity string properties that match those columns become
 * named parameters, and the header, its children and a final SELECT of the new key are sent
 * together.
 */
using GARTALIO_BE;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using ClsLog = GARTALIO_UTIL.ClsLog;

namespace GARTALIO_DA
{
    public class Cls_Proceso_Carga_DA
    {
        /// <summary>
        /// Ejecuta la consulta; un error se registra y devuelve false (varios llamadores no lo capturan).
        /// </summary>
        private static bool Consultar(ref DataTable dt, string sql, params MySqlParameter[] parametros)
        {
            try
            {
                return new ClsConexionMysql().EjecutarConsulta(ref dt, sql, parametros);
            }
            catch (Exception ex)
            {
                ClsLog.Debug("Error en la carga al portal: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the final stage 3 whatever the current flag is. The number is matched against
        /// NUM_CPE_INTERMEDIA.
        /// </summary>
        public bool ActualizarFlagCarga_DA(int FK_NUM_CPE)
        {
            DataTable dt = new DataTable();
            return Consultar(ref dt, "UPDATE tbl_inter_cabecera SET FLAG_CARGA = 3 WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", FK_NUM_CPE));
        }
        /// <summary>Deja listo para la carga (2) el documento recien insertado desde un archivo (1).</summary>
        public bool ActualizarFlagCarga_Intermedia_DA(int numCpeIntermedia)
        {
            DataTable dt = new DataTable();
            // The FLAG_CARGA = 1 condition makes a second call, or a call on a document already at
            // 2 or 3, change nothing. Exceptions are not caught here.
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "UPDATE tbl_inter_cabecera SET FLAG_CARGA = 2 WHERE NUM_CPE_INTERMEDIA = @num AND FLAG_CARGA = 1",
                new MySqlParameter("@num", numCpeIntermedia));
        }
        public bool ConsultaClientesFacturador_DA(ref DataTable oData)
        {
            return Consultar(ref oData, "SELECT COD_CLIENTE, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS FROM tbl_cliente ORDER BY COD_CLIENTE");
        }
        /// <summary>Clientes que tienen carpeta de lectura (parametro 041).</summary>
        public bool ConsultaClientesPortal_DA(ref DataTable oData)
        {
            // EXISTS lists each client once, even when it has several 041 rows.
            return new ClsConexionMysql().EjecutarConsulta(ref oData, "SELECT c.COD_CLIENTE, c.NUM_RUC_EMIS, c.USUARIO, c.PASS FROM tbl_cliente c " +
                "WHERE EXISTS (SELECT 1 FROM tbl_parametros p WHERE p.COD_CLIENTE = c.COD_CLIENTE AND p.COD_PARAMETRO = '041') ORDER BY c.COD_CLIENTE");
        }

        /// <summary>Extensiones de los archivos que leen los lectores de texto.</summary>
        public bool ObtenerExtension_Archivo_DA(ref DataTable dt)
        {
            return new ClsConexionMysql().EjecutarConsulta(ref dt, "SELECT COD_EXTENSION, TXT_EXTENSION FROM tbl_extension_archivo ORDER BY COD_EXTENSION");
        }
        /// <summary>
        /// The intermediate child readers take the number as text and match it against
        /// NUM_CPE_INTERMEDIA. Cuotas come ordered by NUM_CUOTA and detail lines by NUM_LIN_ITEM.
        /// </summary>
        public bool ObjClsConsultaAnticipo_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_anticipo WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjClsConsultaCred_Cuota_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_cuota WHERE NUM_CPE_INTERMEDIA = @num ORDER BY NUM_CUOTA", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjClsConsultaDet_BD_Intermedia_DA(ref DataTable Otbl, string pnumcpe, string codCli)
        {
            // Detail lines also filter by client, so a number reused by another client's document
            // does not bring in its lines.
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_detalle WHERE NUM_CPE_INTERMEDIA = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM", new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }
        public bool ObjClsConsultaRetenciones_Intermedia_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_inter_retencion WHERE NUM_CPE_INTERMEDIA = @num", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjClsConsulta_BD_Intermedia_DA(ref DataTable Otbl, string codCli)
        {
            // Returns only headers ready for load (FLAG_CARGA 2). The empty COD_ERROR_SUNAT column
            // is added so each row already carries that field.
            return Consultar(ref Otbl, "SELECT *, '' AS COD_ERROR_SUNAT FROM tbl_inter_cabecera WHERE COD_CLIENTE_EMIS = @cli AND FLAG_CARGA = 2 ORDER BY NUM_CPE_INTERMEDIA", new MySqlParameter("@cli", codCli));
        }
        public bool ObjConsulta_Cargar_Anticipo_DA(ref DataTable Otbl, string pnumcpe)
        {
            // Reads the intermediate anticipo table. ObjConsulta_Cargar_Anticipos_DA is the method
            // that reads tbl_fact_anticipo.
            return ObjClsConsultaAnticipo_Intermedia_DA(ref Otbl, pnumcpe);
        }
        public bool ObjConsulta_Cargar_Anticipos_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_anticipo WHERE NUM_CPE = @num", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjConsulta_Cargar_Credito_cuotas_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_credito_cuota WHERE NUM_CPE = @num ORDER BY NUM_CUOTA", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjConsulta_Cargar_Detalle_cabecera_DA(ref DataTable Otbl, string pnumcpe, string codCli)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_det_cabecera WHERE NUM_CPE = @num AND COD_CLIENTE_EMIS = @cli ORDER BY NUM_LIN_ITEM", new MySqlParameter("@num", pnumcpe), new MySqlParameter("@cli", codCli));
        }
        public bool ObjConsulta_Cargar_Detalle_cabecera_GuiaRemision_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_det_guia_remision WHERE ID_GUIA = @num ORDER BY INT_LINEA", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjConsulta_Cargar_Retenciones_DA(ref DataTable Otbl, string pnumcpe)
        {
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_retencion WHERE NUM_CPE = @num", new MySqlParameter("@num", pnumcpe));
        }
        public bool ObjConsulta_Cargar_cabecera_DA(ref DataTable Otbl, string codCli)
        {
            // Returns facturador headers still pending ('0').
            // objActualizar_Flag_Carga_Facturador_DA sets '1', which takes a header out of this
            // list.
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_cabecera WHERE COD_CLIENTE_EMIS = @cli AND FLAG_CARGA = '0' ORDER BY NUM_CPE", new MySqlParameter("@cli", codCli));
        }
        public bool ObjConsulta_Cargar_cabecera_GuiaRemision_DA(ref DataTable Otbl, string codCli)
        {
            // Guides are keyed by ID_GUIA, and the client is matched on ID_EMISOR.
            return Consultar(ref Otbl, "SELECT * FROM tbl_fact_guia_remision WHERE ID_EMISOR = @cli AND FLAG_CARGA = '0' ORDER BY ID_GUIA", new MySqlParameter("@cli", codCli));
        }
        /// <summary>
        /// Comprobante de un archivo: cabecera y, si vienen, detalles, cuotas, anticipos y retencion
        /// en una transaccion que se deshace en el servidor si algo falla. Escribe la clave nueva en NUM_CPE; un documento ya registrado
        /// devuelve false con el mensaje.
        /// </summary>
        public bool ObjInsertar_Cpes_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> lcreditoCuota, ICollection<FAC_ANTICIPO_INTER> lanticipos, ref string mensaje)
        {
            List<MySqlParameter> parametros = new List<MySqlParameter>();
            // BEGIN NOT ATOMIC is MariaDB compound-statement syntax. The exit handler rolls back
            // and re-raises, so any failing insert undoes the header and its children, and the
            // error still reaches Registrar.
            StringBuilder sql = new StringBuilder("BEGIN NOT ATOMIC DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END; START TRANSACTION;");
            // Header parameters use prefix c. If the header has a COD_CLIENTE_EMIS string, it
            // becomes @c_COD_CLIENTE_EMIS, the parameter each detail row refers to.
            sql.Append(InsertFila(Esquema("tbl_inter_cabecera"), "", "", oCabecera, "c", parametros));
            // The detail schema is read once and reused for every line.
            DataTable esquemaDetalle = Esquema("tbl_inter_detalle");
            // One counter numbers details, cuotas and anticipos in turn, so parameter names never
            // repeat. For example, two details use d0 and d1, a cuota then gets @q2n, @q2m and
            // @q2f, and the next anticipo gets @a3s through @a3r.
            int i = 0;
            // A null collection counts as empty. The two leading columns are listed in
            // columnasExtra, so InsertFila does not add them again from the entity.
            foreach (FAC_DET_CABECERA_INTER detalle in ldetalles ?? new List<FAC_DET_CABECERA_INTER>())
                sql.Append(InsertFila(esquemaDetalle, "NUM_CPE_INTERMEDIA, COD_CLIENTE_EMIS, ", "LAST_INSERT_ID(), @c_COD_CLIENTE_EMIS, ", detalle, "d" + i++, parametros));
            foreach (FAC_CREDITO_CUOTA_INTER cuota in lcreditoCuota ?? new List<FAC_CREDITO_CUOTA_INTER>())
            {
                sql.Append($"INSERT INTO tbl_inter_cuota (NUM_CPE_INTERMEDIA, NUM_CUOTA, MNT_CRDT_CTA, FCHA_CTA) VALUES (LAST_INSERT_ID(), @q{i}n, @q{i}m, @q{i}f);");
                parametros.Add(new MySqlParameter($"@q{i}n", cuota.NUM_CUOTA));
                // Amounts go through Monto: blank becomes 0, and text that is not a number throws
                // before anything is sent.
                parametros.Add(new MySqlParameter($"@q{i}m", Monto(cuota.MNTO_CRDT_CTA)));
                parametros.Add(new MySqlParameter($"@q{i++}f", cuota.FCH_CTA));
            }
            foreach (FAC_ANTICIPO_INTER anticipo in lanticipos ?? new List<FAC_ANTICIPO_INTER>())
            {
                sql.Append($"INSERT INTO tbl_inter_anticipo (NUM_CPE_INTERMEDIA, TXT_SERIE, TXT_CORRELATIVO, MONTO, COD_AFECTAC_IGV, COD_REL_ATRI) VALUES (LAST_INSERT_ID(), @a{i}s, @a{i}c, @a{i}m, @a{i}i, @a{i}r);");
                parametros.Add(new MySqlParameter($"@a{i}s", anticipo.Txt_serie_anticipo));
                parametros.Add(new MySqlParameter($"@a{i}c", anticipo.Txt_correlativo_anticipo));
                parametros.Add(new MySqlParameter($"@a{i}m", Monto(anticipo.Mnt_anticipo)));
                parametros.Add(new MySqlParameter($"@a{i}i", anticipo.Cod_afectacion_igv));
                parametros.Add(new MySqlParameter($"@a{i++}r", anticipo.Txt_cod_cpe_anticipo));
            }
            // A document has at most one retencion, so its parameter names are fixed. An empty
            // code means no retencion row is written.
            if (!string.IsNullOrEmpty(oCabecera.RETENCION_CODIGO))
            {
                sql.Append("INSERT INTO tbl_inter_retencion (NUM_CPE_INTERMEDIA, RETENCION_CODIGO, RETENCION_FACTOR, RETENCION_BASE, RETENCION_MONTO) VALUES (LAST_INSERT_ID(), @rc, @rf, @rb, @rm);");
                parametros.Add(new MySqlParameter("@rc", oCabecera.RETENCION_CODIGO));
                parametros.Add(new MySqlParameter("@rf", oCabecera.RETENCION_FACTOR));
                parametros.Add(new MySqlParameter("@rb", Monto(oCabecera.RETENCION_BASE)));
                parametros.Add(new MySqlParameter("@rm", Monto(oCabecera.RETENCION_MONTO)));
            }
            // The SELECT runs after the block and returns LAST_INSERT_ID() as the column Registrar
            // reads.
            sql.Append("COMMIT; END; SELECT LAST_INSERT_ID() AS NUM_CPE_INTERMEDIA;");
            return Registrar(oCabecera, sql.ToString(), parametros, ref mensaje);
        }

        /// <summary>Nota de credito o debito: como el comprobante, sin anticipos.</summary>
        public bool ObjInsertar_Cpes_Notas_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ICollection<FAC_DET_CABECERA_INTER> ldetalles, ICollection<FAC_CREDITO_CUOTA_INTER> listaCreditoCuota, ref string mensaje)
        {
            return ObjInsertar_Cpes_Intermedia_DA(oCabecera, ldetalles, listaCreditoCuota, null, ref mensaje);
        }

        /// <summary>Comunicacion de baja: solo la cabecera, con COD_IDEN_CB y el motivo.</summary>
        public bool ObjInsertar_Cpes_CB_Intermedia_DA(FAC_CABECERA_INTER oCabecera, ref string mensaje)
        {
            // The nulls skip every child loop, so only the header INSERT and the key SELECT are
            // sent.
            return ObjInsertar_Cpes_Intermedia_DA(oCabecera, null, null, null, ref mensaje);
        }

        /// <summary>
        /// INSERT con las propiedades de texto de la entidad que son columnas de la tabla; un monto
        /// vacio se guarda como 0 y una fecha vacia como NULL.
        /// </summary>
        private static string InsertFila(DataTable esquema, string columnasExtra, string valoresExtra, object entidad, string prefijo, List<MySqlParameter> parametros)
        {
            // Only properties whose value is a non-null string are written; other properties, and
            // those with no matching column, are skipped. For columns A and B with prefix c, the
            // result is INSERT INTO t (A, B) VALUES (@c_A, @c_B); with extras, both lists start
            // with them.
            List<string> columnas = new List<string>();
            foreach (System.Reflection.PropertyInfo propiedad in entidad.GetType().GetProperties())
            {
                if (!esquema.Columns.Contains(propiedad.Name) || columnasExtra.Contains(propiedad.Name + ",") || !(propiedad.GetValue(entidad) is string valor))
                    continue;
                Type tipo = esquema.Columns[propiedad.Name].DataType;
                // Decimal columns parse the text: "1,250.50" gives 1250.50 and "" gives 0. Other
                // non-text columns, such as dates, turn blank text into NULL. Text columns keep
                // the value as given, blank included.
                object dato = tipo == typeof(decimal) ? Monto(valor) : tipo != typeof(string) && valor.Trim() == "" ? DBNull.Value : (object)valor;
                columnas.Add(propiedad.Name);
                parametros.Add(new MySqlParameter("@" + prefijo + "_" + propiedad.Name, dato));
            }
            // Joining with ", @c_" and writing @c_ before the first name gives one placeholder per
            // column, in the same order as the column list.
            return $"INSERT INTO {esquema.TableName} ({columnasExtra}{string.Join(", ", columnas)}) VALUES ({valoresExtra}@{prefijo}_{string.Join(", @" + prefijo + "_", columnas)});";
        }

        private static DataTable Esquema(string tabla)
        {
            DataTable esquema = new DataTable();
            // LIMIT 0 returns no rows but gives the columns that InsertFila matches against and
            // converts by. The table name is set because InsertFila writes it into the INSERT.
            new ClsConexionMysql().EjecutarConsulta(ref esquema, "SELECT * FROM " + tabla + " LIMIT 0");
            esquema.TableName = tabla;
            return esquema;
        }

        private static decimal Monto(string valor)
        {
            // The invariant culture fixes the dot as the decimal separator and allows thousands
            // commas. A malformed value throws FormatException.
            return string.IsNullOrWhiteSpace(valor) ? 0 : decimal.Parse(valor, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        private static bool Registrar(FAC_CABECERA_INTER oCabecera, string sql, List<MySqlParameter> parametros, ref string mensaje)
        {
            DataTable dt = new DataTable();
            try
            {
                // Only a duplicate-key error is turned into a message and false; any other
                // exception leaves this method.
                new ClsConexionMysql().EjecutarConsulta(ref dt, sql, parametros.ToArray());
            }
            catch (MySqlException ex) when (ex.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
            {
                // The message names the type, the series-correlative and the client, for example
                // 01 F001-123 of client 5.
                mensaje = $"El comprobante {oCabecera.COD_TIP_CPE} {oCabecera.TXT_SERIE}-{oCabecera.TXT_CORRELATIVO} del cliente {oCabecera.COD_CLIENTE_EMIS} ya esta registrado.";
                ClsLog.Debug(mensaje);
                return false;
            }
            // The key is written back to the header entity as text, so the caller knows the new
            // intermediate key.
            oCabecera.NUM_CPE = dt.Rows[0]["NUM_CPE_INTERMEDIA"].ToString();
            return true;
        }
        public bool objActualizar_Flag_Carga_Facturador_DA(int p0)
        {
            DataTable dt = new DataTable();
            // Sets '1' whatever the current value is. The number is matched against NUM_CPE.
            return Consultar(ref dt, "UPDATE tbl_fact_cabecera SET FLAG_CARGA = '1' WHERE NUM_CPE = @num", new MySqlParameter("@num", p0));
        }
        public bool objActualizar_Flag_Carga_Facturador_GuiaRemision_DA(string pNumCpe)
        {
            DataTable dt = new DataTable();
            // Copies one guide and its lines from the facturador tables into the tbl_cpe_* guide
            // tables, renaming columns on the way (FEC_EMISION to FEC_EMIS, TXT_PLACA to
            // TRANS_TXT_PLACA, FEC_TRASLADO to TRANS_FEC_INI, ID_MOTIVO to COD_MOT_TRASALADO). The
            // header is copied first because the line copy joins on it to get NUM_CPE. The flag is
            // set last because both copies take only a guide still at '0', so a second call copies
            // nothing.
            return Consultar(ref dt, "START TRANSACTION; "
                + "INSERT INTO tbl_cpe_cabecera_guia_remision (FK_NUM_CPE_INTERMEDIA, COD_TIP_CPE, COD_CLIENTE_EMIS, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NOM_RZN_SOC_REM, COD_TIP_NIF_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, COD_TIP_NIF_DEST, NUM_RUC_PROV, NOM_RZN_SOC_PROV, COD_TIP_NIF_PROV, FEC_EMIS, HORA_EMIS, COD_UBI_PARTIDA, TXT_DOMICILIO_PARTIDA, TXT_DOMICILIO_LLEGADA, COD_UBI_LLEGADA, "
                + "TRANS_NUM_CONTENEDOR, TRANS_CONDUCT_COD_TIP_NIF, TRANS_CONDUCT_NUM_IDEN, TRANS_TXT_PLACA, TRANS_TXT_NOMBRE, TRANS_TXT_RUC, TRANS_COD_TIP_NIF, TRANS_FEC_INI, TRANS_COD_TIP_MODALIDAD, CANT_BULTOS_EXPOR, COD_UNID_PESO_BRUTO, MNT_TOT_PESO_BRUTO, OBSERVACIONES, TXT_DESC_MOTIV_TRAS, COD_MOT_TRASALADO, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4) "
                + "SELECT ID_GUIA, COD_TIP_CPE, ID_EMISOR, TXT_SERIE, TXT_CORRELATIVO, NUM_RUC_REM, NOM_RZN_SOC_REM, COD_TIP_NIF_REM, NUM_RUC_DEST, NOM_RZN_SOC_DEST, COD_TIP_NIF_DEST, NUM_RUC_PROV, NOM_RZN_SOC_PROV, COD_TIP_NIF_PROV, FEC_EMISION, HORA_EMIS, COD_UBI_PARTIDA, TXT_DOMICILIO_PARTIDA, TXT_DOMICILIO_LLEGADA, COD_UBI_LLEGADA, "
                + "TRANS_NUM_CONTENEDOR, TRANS_CONDUCT_COD_TIP_NIF, TRANS_CONDUCT_NUM_IDEN, TXT_PLACA, TRANS_TXT_NOMBRE, TRANS_TXT_RUC, TRANS_COD_TIP_NIF, FEC_TRASLADO, TRANS_COD_TIP_MODALIDAD, CANT_BULTOS_EXPOR, COD_UNID_PESO_BRUTO, MNT_TOT_PESO_BRUTO, TXT_OBSERVACION, TXT_DESC_MOTIV_TRAS, ID_MOTIVO, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4 "
                + "FROM tbl_fact_guia_remision WHERE ID_GUIA = @id AND FLAG_CARGA = '0'; "
                + "INSERT INTO tbl_cpe_det_guia_remision (NUM_CPE, FK_CPE_INTERMEDIA, COD_CLIENTE_EMIS, NUM_LIN_ITEM, COD_ITEM, TXT_DESCR_ITEM, COD_PROD_SUNAT, CANT_UNID_ITEM, COD_UNID_ITEM, DATO_EXTRA_1, DATO_EXTRA_2, DATO_EXTRA_3, DATO_EXTRA_4) "
                + "SELECT p.NUM_CPE, d.ID_GUIA, f.ID_EMISOR, d.INT_LINEA, d.TXT_CODIGO_PROD, d.TXT_NOMBRE_PROD, d.COD_PROD_SUNAT, d.DEC_CANTIDAD, d.COD_UNID_ITEM, d.DATO_EXTRA_1, d.DATO_EXTRA_2, d.DATO_EXTRA_3, d.DATO_EXTRA_4 "
                + "FROM tbl_fact_det_guia_remision d JOIN tbl_fact_guia_remision f ON f.ID_GUIA = d.ID_GUIA AND f.FLAG_CARGA = '0' "
                + "JOIN tbl_cpe_cabecera_guia_remision p ON p.FK_NUM_CPE_INTERMEDIA = f.ID_GUIA AND p.COD_CLIENTE_EMIS = f.ID_EMISOR WHERE d.ID_GUIA = @id; "
                + "UPDATE tbl_fact_guia_remision SET FLAG_CARGA = '1' WHERE ID_GUIA = @id; COMMIT;", new MySqlParameter("@id", pNumCpe));
        }
    }
}
