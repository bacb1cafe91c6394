-- Database stand-in, schema: the tables of the results database that the program reads, and one
-- PostgreSQL function for each stored procedure it calls (see stubs/SqlClient: a procedure @NAME
-- parameter arrives as the argument p_name). Every function reads its rows from the tables and
-- filters them by each parameter it is given. Loaded by start.sh before the sample*.sql data.

-- 大会
CREATE TABLE taikai (
    taikaino  integer PRIMARY KEY,
    taikaimei text    NOT NULL,
    kikan     text    NOT NULL,
    taikaiflg integer                       -- 1: 開催中
);

-- 印刷物コメント (COMMENTNO is what KonseiResult.RCOMMENT names; BUNRUI 2/3 hide a total)
CREATE TABLE comment_master (
    commentno    text PRIMARY KEY,
    commentryaku text NOT NULL,
    commentmei   text NOT NULL,
    bunrui       text NOT NULL
);

-- Written by Module/SettingTblWebUse.cs with its own SQL at start
CREATE TABLE tbl_web_use_id (
    tagid          integer PRIMARY KEY,
    tagname        text,
    title          text,
    definitiontype text
);

CREATE TABLE tbl_web_use_msg (
    tagid      integer,
    xmlid      text,
    xmlcode    integer,
    title      text,
    outputdisp text,
    PRIMARY KEY (tagid, xmlid, xmlcode)
);

CREATE FUNCTION TaikaiList()
RETURNS TABLE (TAIKAINO integer, TAIKAIMEI text, KIKAN text, TAIKAIFLG integer)
LANGUAGE sql STABLE AS $$
    SELECT taikaino, taikaimei, kikan, taikaiflg FROM taikai ORDER BY taikaino
$$;

CREATE FUNCTION CommentList()
RETURNS TABLE (COMMENTRYAKU text, COMMENTMEI text)
LANGUAGE sql STABLE AS $$
    SELECT commentryaku, commentmei FROM comment_master ORDER BY commentno
$$;
