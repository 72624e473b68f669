-- Datos de referencia que necesita un primer arranque de GRSalas

INSERT INTO idioma (id_idioma, cultura, desc_idioma) VALUES
    (1, 'es-ES', 'Español'),
    (2, 'en-GB', 'English');
SELECT setval('idioma_id_idioma_seq', 2);

INSERT INTO time_zone (id_time_zone, desc_time_zone) VALUES
    (1, '(UTC+01:00) Madrid'),
    (2, '(UTC+00:00) Londres'),
    (3, '(UTC-05:00) Nueva York');
SELECT setval('time_zone_id_time_zone_seq', 3);

INSERT INTO usuario (nombre, apellido1, apellido2, email, activo) VALUES
    ('Ana', 'García', 'López', 'admin@ralvavex.com', true);
