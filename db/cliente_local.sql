-- Cliente local (codigo 1): sus parametros apuntan a esta maquina, carpetas bajo /var/tmp/talletia
-- y servicios en 127.0.0.1 (stand-in SUNAT/retencion/prisatro en 5080, SMTP en 2525).
INSERT INTO tbl_cliente (COD_CLIENTE, NUM_RUC_EMIS, NOM_RZN_SOC_EMIS, NOM_COMER_EMIS, COD_TIP_NIF_EMIS, COD_LOC_EMIS, COD_UBI_EMIS,
  TXT_DMCL_FISC_EMIS, TXT_URB_EMIS, TXT_PROV_EMIS, TXT_DPTO_EMIS, TXT_DISTR_EMIS, TXT_RESOLUCION_SUNAT, TXT_VERS_UBL, TXT_VERS_ESTRUCT_UBL, USUARIO, PASS)
VALUES (1, '20100000001', 'EMPRESA LOCAL S.A.C.', 'EMPRESA LOCAL', '6', '0000', '150101',
  'AV. PRINCIPAL 123', 'CERCADO', 'LIMA', 'LIMA', 'LIMA', '0180050000190', '2.1', '2.0', 'MODDATOS', 'moddatos');

INSERT INTO tbl_parametros (COD_CLIENTE, COD_PARAMETRO, TXT_VALOR_PARAMETRO) VALUES
(1, '001', 'http://127.0.0.1:5080/sunat/billService'),
(1, '002', 'sendBill'),
(1, '003', 'sendSummary'),
(1, '004', '20100000001MODDATOS'),
(1, '005', 'moddatos'),
(1, '006', '0'),
(1, '007', 'facturacion@localhost'),
(1, '008', 'clave'),
(1, '009', '127.0.0.1'),
(1, '010', '2525'),
(1, '011', '/var/tmp/talletia/temporal/'),
(1, '012', '/var/tmp/talletia/certificado/'),
(1, '013', '/var/tmp/talletia/firmado/'),
(1, '014', 'talletia'),
(1, '015', 'certificado.pfx'),
(1, '016', '0'),
(1, '017', '0'),
(1, '018', '/var/tmp/talletia/pdf/'),
(1, '019', '/var/tmp/talletia/log/'),
(1, '020', '3'),
(1, '021', '0'),
(1, '022', '0'),
(1, '024', '0'),
(1, '025', 'contribuyente@localhost'),
(1, '026', 'Factura'),
(1, '027', 'Boleta'),
(1, '028', 'NotaDebito'),
(1, '029', 'NotaCredito'),
(1, '030', 'ComunicacionBaja'),
(1, '031', 'ResumenBoletas'),
(1, '032', 'Factura.rpt'),
(1, '033', 'Retencion.rpt'),
(1, '034', 'http://127.0.0.1:5080/sunat/retentionService'),
(1, '035', '0'),
(1, '036', 'Retencion'),
(1, '037', 'http://127.0.0.1:5080/sunat/despatchService'),
(1, '038', 'GuiaRemision'),
(1, '039', 'GuiaRemision.rpt'),
(1, '040', 'http://127.0.0.1:5080/sunat/billConsultService'),
(1, '041', '/var/tmp/talletia/entrada/'),
(1, '042', '/var/tmp/talletia/procesados/'),
(1, '043', '/var/tmp/talletia/observados/'),
(1, '044', '/var/tmp/talletia/errores/');

-- Usuario del portal del cliente local y las opciones que ve
INSERT INTO tbl_usuario (COD_USUARIO, TXT_PASSWORD, COD_CLIENTE) VALUES ('admin', 'admin', 1);
INSERT INTO tbl_usuario_opcion (COD_USUARIO, ID_OPCION) VALUES
('admin', 1), ('admin', 2), ('admin', 11), ('admin', 12), ('admin', 21), ('admin', 22), ('admin', 23);
