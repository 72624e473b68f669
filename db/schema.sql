-- Esquema de GRSalas (PostgreSQL)

CREATE TABLE idioma (
    id_idioma       serial PRIMARY KEY,
    cultura         varchar(10) NOT NULL UNIQUE,
    desc_idioma     varchar(50) NOT NULL
);

CREATE TABLE time_zone (
    id_time_zone    serial PRIMARY KEY,
    desc_time_zone  varchar(100) NOT NULL
);

CREATE TABLE usuario (
    id_usuario      serial PRIMARY KEY,
    nombre          varchar(50) NOT NULL,
    apellido1       varchar(50) NOT NULL,
    apellido2       varchar(50),
    email           varchar(100) NOT NULL,
    activo          boolean NOT NULL DEFAULT true,
    observaciones   varchar(500)
);
CREATE UNIQUE INDEX usuario_email ON usuario (lower(email));

CREATE TABLE edificio (
    id_edificio       serial PRIMARY KEY,
    desc_edificio     varchar(100) NOT NULL,
    direccion         varchar(200),
    baja              boolean NOT NULL DEFAULT false,
    repeticion_dias   integer CHECK (repeticion_dias >= 0),
    repeticion_veces  integer CHECK (repeticion_veces >= 0),
    id_pais           integer NOT NULL,
    id_time_zone      integer NOT NULL REFERENCES time_zone
);

CREATE TABLE sala (
    id_sala           serial PRIMARY KEY,
    desc_sala         varchar(100) NOT NULL,
    id_edificio       integer NOT NULL REFERENCES edificio,
    tipo_sala         char(1) NOT NULL DEFAULT 'N' CHECK (tipo_sala IN ('N', 'F', 'E')),
    baja              boolean NOT NULL DEFAULT false,
    video             boolean NOT NULL DEFAULT false,
    audiovisual       boolean NOT NULL DEFAULT false,
    email_responsable varchar(100)
);

CREATE TABLE tipo_recurso (
    id_tipo_recurso   serial PRIMARY KEY,
    desc_tipo_recurso varchar(100) NOT NULL,
    baja              boolean NOT NULL DEFAULT false
);

CREATE TABLE tipo_recurso_idioma (
    id_tipo_recurso   integer NOT NULL REFERENCES tipo_recurso ON DELETE CASCADE,
    id_idioma         integer NOT NULL REFERENCES idioma,
    desc_tipo_recurso varchar(100) NOT NULL,
    PRIMARY KEY (id_tipo_recurso, id_idioma)
);

CREATE TABLE sala_tipo_recurso (
    id_sala           integer NOT NULL REFERENCES sala,
    id_tipo_recurso   integer NOT NULL REFERENCES tipo_recurso,
    PRIMARY KEY (id_sala, id_tipo_recurso)
);

CREATE TABLE reserva (
    id_reserva        serial PRIMARY KEY,
    id_sala           integer NOT NULL REFERENCES sala,
    email_usuario     varchar(100) NOT NULL,
    asunto            varchar(200),
    repeticiones      integer
);

CREATE TABLE reserva_repeticion (
    id_repeticion     serial PRIMARY KEY,
    id_reserva        integer NOT NULL REFERENCES reserva ON DELETE CASCADE,
    fecha             date NOT NULL,
    hora_inicio       time NOT NULL,
    hora_fin          time NOT NULL,
    estado            char(1) NOT NULL DEFAULT 'P' CHECK (estado IN ('P', 'A', 'C'))
);

CREATE TABLE reserva_repeticion_tipo_recurso (
    id_repeticion     integer NOT NULL REFERENCES reserva_repeticion ON DELETE CASCADE,
    id_tipo_recurso   integer NOT NULL REFERENCES tipo_recurso,
    gestionado        boolean NOT NULL DEFAULT false,
    PRIMARY KEY (id_repeticion, id_tipo_recurso)
);

CREATE TABLE preferencias (
    email_usuario     varchar(100) PRIMARY KEY,
    id_edificio       integer NOT NULL REFERENCES edificio,
    id_sala           integer REFERENCES sala,
    id_time_zone      integer REFERENCES time_zone,
    id_idioma         integer REFERENCES idioma
);
