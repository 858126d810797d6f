-- Stand-in for the Kactus application server: its database, made in memory at start.
CREATE TABLE usuarios (usuario TEXT PRIMARY KEY, clave TEXT, nombre TEXT);
INSERT INTO usuarios VALUES ('admin', 'kactus', 'Administrador'), ('ana', 'clave1', 'Ana Pérez');
CREATE TABLE empresas (codigo TEXT PRIMARY KEY, nombre TEXT);
INSERT INTO empresas VALUES ('01', 'Empresa Uno'), ('02', 'Empresa Dos');
CREATE TABLE programas (codigo TEXT PRIMARY KEY, ruta TEXT);
INSERT INTO programas VALUES ('NMNOMINA', 'C:\Kactus\NmNomina.exe'), ('BIEMPLEA', 'C:\Kactus\BiEmplea.exe');
CREATE TABLE salidas (programa TEXT, usuario TEXT, fecha TEXT);
CREATE TABLE rmt (usuario TEXT, empresa TEXT, datos TEXT);
CREATE TABLE empleados (codigo INTEGER PRIMARY KEY, nombre TEXT, cargo TEXT);
INSERT INTO empleados VALUES (1, 'Carlos Gómez', 'Analista'), (2, 'Luisa Martínez', 'Contadora');
