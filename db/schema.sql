-- Esquema de la base de datos (MariaDB): BD intermedia (tbl_inter_*), facturador web (tbl_fact_*)
-- y portal (tbl_cpe_* y el resto), con las filas de referencia. Se carga entero de nuevo cada vez.
SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

-- Clientes (emisores) y sus parametros, comunes a los tres almacenes
DROP TABLE IF EXISTS tbl_cliente;
CREATE TABLE tbl_cliente (
  COD_CLIENTE INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  NUM_RUC_EMIS VARCHAR(11) NOT NULL,
  NOM_RZN_SOC_EMIS VARCHAR(200),
  NOM_COMER_EMIS VARCHAR(200),
  COD_TIP_NIF_EMIS VARCHAR(2) DEFAULT '6',
  COD_LOC_EMIS VARCHAR(10) DEFAULT '0000',
  COD_UBI_EMIS VARCHAR(6),
  TXT_DMCL_FISC_EMIS VARCHAR(200),
  TXT_URB_EMIS VARCHAR(100),
  TXT_PROV_EMIS VARCHAR(100),
  TXT_DPTO_EMIS VARCHAR(100),
  TXT_DISTR_EMIS VARCHAR(100),
  TXT_RESOLUCION_SUNAT VARCHAR(100),
  TXT_VERS_UBL VARCHAR(5) DEFAULT '2.1',
  TXT_VERS_ESTRUCT_UBL VARCHAR(5) DEFAULT '2.0',
  USUARIO VARCHAR(50),
  PASS VARCHAR(50),
  UNIQUE KEY UK_CLIENTE_RUC (NUM_RUC_EMIS)
);

DROP TABLE IF EXISTS tbl_parametros;
CREATE TABLE tbl_parametros (
  COD_CLIENTE INT NOT NULL,
  COD_PARAMETRO VARCHAR(3) NOT NULL,
  TXT_VALOR_PARAMETRO VARCHAR(500),
  PRIMARY KEY (COD_CLIENTE, COD_PARAMETRO)
);

-- Portal: menu, usuarios, catalogos, rutas y errores SUNAT
DROP TABLE IF EXISTS tbl_usuario;
CREATE TABLE tbl_usuario (
  COD_USUARIO VARCHAR(50) NOT NULL PRIMARY KEY,
  TXT_PASSWORD VARCHAR(100) NOT NULL,
  COD_CLIENTE INT NOT NULL
);

-- Opciones del menu: ID_OPCION_PADRE vacio = opcion principal, si no, sub-opcion de esa opcion
DROP TABLE IF EXISTS tbl_opcion;
CREATE TABLE tbl_opcion (
  ID_OPCION INT NOT NULL PRIMARY KEY,
  ID_OPCION_PADRE INT,
  DESCR__OPCION VARCHAR(100) NOT NULL,
  URL_PAGINA VARCHAR(200)
);

DROP TABLE IF EXISTS tbl_usuario_opcion;
CREATE TABLE tbl_usuario_opcion (
  COD_USUARIO VARCHAR(50) NOT NULL,
  ID_OPCION INT NOT NULL,
  PRIMARY KEY (COD_USUARIO, ID_OPCION)
);

INSERT INTO tbl_opcion (ID_OPCION, ID_OPCION_PADRE, DESCR__OPCION, URL_PAGINA) VALUES
(1, NULL, 'Consultas', NULL),
(2, NULL, 'Mantenimiento', NULL),
(11, 1, 'Comprobantes', 'ConsultaComprobantes.aspx'),
(12, 1, 'Resumenes y bajas', 'ConsultaResumenes.aspx'),
(21, 2, 'Clientes', 'MantenimientoClientes.aspx'),
(22, 2, 'Parametros SUNAT', 'MantenimientoSunat.aspx'),
(23, 2, 'Usuarios', 'MantenimientoUsuarios.aspx');

DROP TABLE IF EXISTS tbl_moneda;
CREATE TABLE tbl_moneda (
  COD_MND VARCHAR(3) NOT NULL PRIMARY KEY,
  TXT_DESCR_MND VARCHAR(50) NOT NULL
);
INSERT INTO tbl_moneda VALUES ('PEN', 'SOLES'), ('USD', 'DOLARES AMERICANOS'), ('EUR', 'EUROS');

DROP TABLE IF EXISTS tbl_cpe;
CREATE TABLE tbl_cpe (
  COD_TIP_CPE VARCHAR(2) NOT NULL PRIMARY KEY,
  TXT_DESCR_CPE VARCHAR(100) NOT NULL
);
INSERT INTO tbl_cpe VALUES
('01', 'FACTURA ELECTRONICA'),
('03', 'BOLETA DE VENTA ELECTRONICA'),
('07', 'NOTA DE CREDITO ELECTRONICA'),
('08', 'NOTA DE DEBITO ELECTRONICA'),
('09', 'GUIA DE REMISION ELECTRONICA'),
('20', 'COMPROBANTE DE RETENCION ELECTRONICO');

DROP TABLE IF EXISTS tbl_estado_sunat;
CREATE TABLE tbl_estado_sunat (
  COD_ESTADO_SUNAT VARCHAR(3) NOT NULL PRIMARY KEY,
  TXT_DESCR_ESTADO VARCHAR(50) NOT NULL
);
INSERT INTO tbl_estado_sunat VALUES ('101', 'ACEPTADO'), ('104', 'RECHAZADO'), ('105', 'DADO DE BAJA');

DROP TABLE IF EXISTS tbl_estado_doc;
CREATE TABLE tbl_estado_doc (
  COD_ESTADO_DOC VARCHAR(2) NOT NULL PRIMARY KEY,
  TXT_DESCR_ESTADO VARCHAR(50) NOT NULL
);
INSERT INTO tbl_estado_doc VALUES ('01', 'PENDIENTE DE RESPUESTA SUNAT'), ('02', 'ENVIADO Y RESPONDIDO POR SUNAT');

-- Ultimo correlativo usado por cliente, tipo y serie
DROP TABLE IF EXISTS tbl_correlativo;
CREATE TABLE tbl_correlativo (
  COD_CLIENTE_EMIS INT NOT NULL,
  COD_TIP_CPE VARCHAR(2) NOT NULL,
  TXT_SERIE VARCHAR(4) NOT NULL,
  TXT_CORRELATIVO VARCHAR(8) NOT NULL,
  PRIMARY KEY (COD_CLIENTE_EMIS, COD_TIP_CPE, TXT_SERIE)
);

-- Codigos de respuesta SUNAT
DROP TABLE IF EXISTS tbl_errores;
CREATE TABLE tbl_errores (
  TXT_COD_ERROR VARCHAR(4) NOT NULL PRIMARY KEY,
  TXT_DESCRIPCION VARCHAR(300) NOT NULL
);
INSERT INTO tbl_errores VALUES
('0', 'El comprobante ha sido aceptado'),
('98', 'El envio se encuentra en proceso'),
('99', 'El envio fue procesado con errores'),
('0100', 'El sistema no puede responder su solicitud. Intente nuevamente'),
('0102', 'Usuario o contrasena incorrectos'),
('0111', 'No tiene el perfil para enviar comprobantes electronicos'),
('0151', 'El nombre del archivo ZIP es incorrecto'),
('0156', 'El archivo ZIP esta corrupto'),
('0161', 'El nombre del archivo XML no coincide con el nombre del archivo ZIP'),
('1032', 'El comprobante ya esta informado en una comunicacion de baja'),
('1033', 'El comprobante fue registrado previamente con otros datos'),
('2335', 'El documento electronico ingresado ha sido alterado');

-- Rutas generales: 001 almacen de documentos, 002 archivos JSON, 003 plantillas de correo
DROP TABLE IF EXISTS tbl_rutas;
CREATE TABLE tbl_rutas (
  COD_PARAMETRO VARCHAR(3) NOT NULL PRIMARY KEY,
  TXT_VALOR_PARAMETRO VARCHAR(500) NOT NULL
);
INSERT INTO tbl_rutas VALUES
('001', '/var/tmp/talletia/documentos/'),
('002', '/var/tmp/talletia/json/'),
('003', '/var/tmp/talletia/plantillas/');

-- BD intermedia y extensiones de archivos

-- Portal y facturador web: cabeceras, detalles, cuotas, anticipos, retencion, guias y resumenes

-- Envio a SUNAT: retenciones y procedimientos

SET FOREIGN_KEY_CHECKS = 1;
