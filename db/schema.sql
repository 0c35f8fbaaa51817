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

-- Rutas generales: 001 almacen de documentos
DROP TABLE IF EXISTS tbl_rutas;
CREATE TABLE tbl_rutas (
  COD_PARAMETRO VARCHAR(3) NOT NULL PRIMARY KEY,
  TXT_VALOR_PARAMETRO VARCHAR(500) NOT NULL
);
INSERT INTO tbl_rutas VALUES
('001', '/var/tmp/talletia/documentos/');

-- BD intermedia y extensiones de archivos

-- Portal y facturador web: cabeceras, detalles, cuotas, anticipos, retencion, guias y resumenes

-- Envio a SUNAT: retenciones y procedimientos

SET FOREIGN_KEY_CHECKS = 1;
