-- Database stand-in, schema part 3: the totals the summary pages read (time races, combined events,
-- team contests), the weather observations and the all-time records, with one PostgreSQL function
-- for each stored procedure that reads them (see stubs/SqlClient: a procedure @NAME parameter
-- arrives as the argument p_name). Every function reads its rows from these tables and filters them
-- by each parameter it is given. Loaded by start.sh after schema.sql (comment_master) and before
-- the sample.sql data. Event numbers KYOGINO 50..99 belong to this part.

-- ---------------------------------------------------------------------------------------------
-- タイムレース (time-race finals: heats run separately, one ranking over all heats)
-- ---------------------------------------------------------------------------------------------

-- タイムレース種目 (SYUMOKUKUBUN '4' = relay, shown on TeamListB)
CREATE TABLE timerace_kyogi (
    taikaino     integer NOT NULL,
    kyogino      integer NOT NULL,
    subno        integer NOT NULL,
    roundno      integer NOT NULL,
    kyogimei     text    NOT NULL,
    syumokukubun text    NOT NULL,
    kirokukubun  text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, subno, roundno)
);

-- タイムレース組 (KYOGIFLG '1': the heat's result is confirmed)
CREATE TABLE timerace_kumi (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    subno    integer NOT NULL,
    roundno  integer NOT NULL,
    kumino   integer NOT NULL,
    kyogiflg text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, subno, roundno, kumino)
);

-- タイムレース組別結果 (one athlete or relay team per heat and lane; RCOMMENT holds comment codes,
-- COMMENTRYAKU, comma-separated; SYUKKETU '2' = absent; OPENFLG '1' = open entry)
CREATE TABLE timerace_kekka (
    taikaino    integer NOT NULL,
    kyogino     integer NOT NULL,
    subno       integer NOT NULL,
    roundno     integer NOT NULL,
    kumino      integer NOT NULL,
    lane        integer NOT NULL,
    kyogisyano  integer NOT NULL,
    number2     text    NOT NULL,
    kyogisyamei text    NOT NULL,
    syozokumei  text    NOT NULL,
    kiroku      text    NOT NULL DEFAULT '',
    prejyuni    integer,
    openflg     text    NOT NULL DEFAULT '0',
    syukketu    text    NOT NULL DEFAULT '1',
    rcomment    text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, subno, roundno, kumino, lane)
);

-- タイムレース集計 (written by the tally: the place over all heats and the tallied mark of each
-- heat entry; no rows = not tallied yet)
CREATE TABLE timerace_syukei (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    subno    integer NOT NULL,
    roundno  integer NOT NULL,
    kumino   integer NOT NULL,
    lane     integer NOT NULL,
    jyuni    integer,
    kiroku   text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, subno, roundno, kumino, lane)
);

-- タイムレースチームメンバー (relay runners of the team in that heat and lane)
CREATE TABLE timerace_member (
    taikaino     integer NOT NULL,
    kyogino      integer NOT NULL,
    subno        integer NOT NULL,
    roundno      integer NOT NULL,
    kumino       integer NOT NULL,
    lane         integer NOT NULL,
    soujun       integer NOT NULL,
    kyogisyakana text    NOT NULL,
    kyogisyamei  text    NOT NULL,
    seibetu      text    NOT NULL,
    gakunen      text    NOT NULL,
    syozokumei   text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, subno, roundno, kumino, lane, soujun)
);

-- ---------------------------------------------------------------------------------------------
-- 混成競技 (combined events)
-- ---------------------------------------------------------------------------------------------

-- 混成競技
CREATE TABLE konsei_kyogi (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    kyogimei text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino)
);

-- 混成種目 (the disciplines, SYUMOKUNO in the order of the page columns)
CREATE TABLE konsei_syumoku (
    taikaino     integer NOT NULL,
    kyogino      integer NOT NULL,
    syumokuno    integer NOT NULL,
    syumokukubun text    NOT NULL,
    syumokumei   text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, syumokuno)
);

-- 混成総合 (one row per athlete: total points, place, and RCOMMENT = comment_master.COMMENTNO(s),
-- comma-separated)
CREATE TABLE konsei_result (
    taikaino          integer NOT NULL,
    kyogino           integer NOT NULL,
    kyogisyano        integer NOT NULL,
    number2           text    NOT NULL,
    kyogisyakana      text    NOT NULL,
    kyogisyamei       text    NOT NULL,
    syozokumei        text    NOT NULL,
    kojinsyozokutimei text    NOT NULL,
    tokuten           integer NOT NULL DEFAULT 0,
    jyuni             integer,
    rcomment          text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, kyogisyano)
);

-- 混成個別 (one row per athlete and discipline: SYUKKETU '2' DNS, '3' NM, '4' DNF, '5' DQ;
-- KIROKU the mark as a number (0.000 = no mark), KIROKUALL as shown; TOKUTENFLG '1'/'0' once the
-- discipline's points are computed, NULL before)
CREATE TABLE konsei_kobetu (
    taikaino   integer NOT NULL,
    kyogino    integer NOT NULL,
    kyogisyano integer NOT NULL,
    syumokuno  integer NOT NULL,
    syukketu   text    NOT NULL DEFAULT '1',
    kiroku     numeric(8,3),
    kirokuall  text    NOT NULL DEFAULT '',
    tokuten    integer,
    tokutenflg text,
    PRIMARY KEY (taikaino, kyogino, kyogisyano, syumokuno)
);

-- ---------------------------------------------------------------------------------------------
-- 対抗戦 (team contests)
-- ---------------------------------------------------------------------------------------------

-- 対抗戦 (HOUHOU: '1' by school, '2' by school region, '3' by the athlete's home region)
CREATE TABLE taikou (
    taikaino   integer NOT NULL,
    taikosenno integer NOT NULL,
    syukeimei  text    NOT NULL,
    houhou     text    NOT NULL CHECK (houhou IN ('1', '2', '3')),
    PRIMARY KEY (taikaino, taikosenno)
);

-- 対抗戦競技 (the events that count; SYUKEI = number of tallies of the event's points, 0 = none)
CREATE TABLE taikou_kyogi (
    taikaino   integer NOT NULL,
    taikosenno integer NOT NULL,
    kyogino    integer NOT NULL,
    kyogimei   text    NOT NULL,
    syukei     integer NOT NULL DEFAULT 0,
    PRIMARY KEY (taikaino, taikosenno, kyogino)
);

-- 対抗戦集計 (one row per team: total, bonus and participation points; the name columns used
-- depend on HOUHOU)
CREATE TABLE taikou_syukei (
    taikaino          integer      NOT NULL,
    taikosenno        integer      NOT NULL,
    syukeino          integer      NOT NULL,
    jyuni             integer,
    syozokumei        text         NOT NULL DEFAULT '',
    syozokutimei      text         NOT NULL DEFAULT '',
    kojinsyozokutimei text         NOT NULL DEFAULT '',
    tokuten           numeric(8,2) NOT NULL DEFAULT 0,
    bonus             numeric(8,2) NOT NULL DEFAULT 0,
    sanka             numeric(8,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (taikaino, taikosenno, syukeino)
);

-- 対抗戦競技別得点 (a team's points in one event; NULL = not scored yet)
CREATE TABLE taikou_kyogibetu (
    taikaino   integer NOT NULL,
    taikosenno integer NOT NULL,
    syukeino   integer NOT NULL,
    kyogino    integer NOT NULL,
    tokuten    numeric(8,2),
    PRIMARY KEY (taikaino, taikosenno, syukeino, kyogino)
);

-- ---------------------------------------------------------------------------------------------
-- コンディション (weather observations; HIDUKE yyyyMMdd)
-- ---------------------------------------------------------------------------------------------

CREATE TABLE kisyou (
    taikaino integer      NOT NULL,
    hiduke   text         NOT NULL,
    jikoku   text         NOT NULL,
    basyo    text         NOT NULL,
    tenki    text         NOT NULL,
    kion     numeric(3,1),
    situdo   integer,
    fusoku   numeric(3,1),
    fuko     text         NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, hiduke, jikoku, basyo)
);

-- ---------------------------------------------------------------------------------------------
-- 歴代記録 (all-time records shown for a meet; COMMENTRYAKU is the record kind, e.g. GR, KR)
-- ---------------------------------------------------------------------------------------------

-- 歴代記録 of single events (KIROKU as shown)
CREATE TABLE rekidai_kiroku (
    taikaino     integer NOT NULL,
    rekidaino    integer NOT NULL,
    kyogino      integer NOT NULL,
    sabuno       integer NOT NULL,
    commentryaku text    NOT NULL,
    sensyumei    text    NOT NULL,
    kiroku       text    NOT NULL,
    hiduke       text    NOT NULL,
    PRIMARY KEY (taikaino, rekidaino)
);

-- 歴代記録 of combined events (KIROKU = total points)
CREATE TABLE rekidai_konsei (
    taikaino     integer      NOT NULL,
    rekidaino    integer      NOT NULL,
    kyogino      integer      NOT NULL,
    sabuno       integer      NOT NULL,
    commentryaku text         NOT NULL,
    sensyumei    text         NOT NULL,
    kiroku       numeric(6,0),
    hiduke       text         NOT NULL,
    PRIMARY KEY (taikaino, rekidaino)
);

-- 歴代記録 of combined events, the marks of each discipline
CREATE TABLE rekidai_konsei_syumoku (
    taikaino   integer NOT NULL,
    rekidaino  integer NOT NULL,
    syumokuno  integer NOT NULL,
    syumokumei text    NOT NULL,
    kiroku     text    NOT NULL,
    PRIMARY KEY (taikaino, rekidaino, syumokuno)
);

-- =============================================================================================
-- Stored procedures
-- =============================================================================================

-- タイムレース ---------------------------------------------------------------------------------

CREATE FUNCTION TimeraceList(p_taikaino text)
RETURNS TABLE (KYOGINO integer, SUBNO integer, ROUNDNO integer, KYOGIMEI text, SYUMOKUKUBUN text,
               KIROKUKUBUN text)
LANGUAGE sql STABLE AS $$
    SELECT k.kyogino, k.subno, k.roundno, k.kyogimei, k.syumokukubun, k.kirokukubun
    FROM timerace_kyogi k
    WHERE k.taikaino = p_taikaino::integer
    ORDER BY k.kyogino, k.subno, k.roundno
$$;

CREATE FUNCTION TimeraceSyukeiCount(p_taikaino text, p_kyogino text)
RETURNS TABLE (cnt integer)
LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer
    FROM timerace_syukei s
    WHERE s.taikaino = p_taikaino::integer
      AND s.kyogino = p_kyogino::integer
$$;

CREATE FUNCTION StatusKyogiflg(p_taikaino text, p_kyogino text, p_subno text, p_roundno text)
RETURNS TABLE (KUMINO integer, KYOGIFLG text)
LANGUAGE sql STABLE AS $$
    SELECT m.kumino, m.kyogiflg
    FROM timerace_kumi m
    WHERE m.taikaino = p_taikaino::integer
      AND m.kyogino = p_kyogino::integer
      AND m.subno = p_subno::integer
      AND m.roundno = p_roundno::integer
    ORDER BY m.kumino
$$;

-- NUMBER2 (bib, read by TeamListA) and KYOGISYANO (entry number, read by TeamListB) are both
-- returned.
CREATE FUNCTION TimeraceTeamList(p_taikaino text, p_kyogino text, p_subno text, p_roundno text,
                                 p_syumokukubun text, p_kirokukubun text)
RETURNS TABLE (JYUNI integer, KUMINO integer, LANE integer, PREJYUNI integer, KYOGISYANO integer,
               NUMBER2 text, KYOGISYAMEI text, SYOZOKUMEI text, KIROKU text, OPENFLG text,
               SYUKKETU text, RCOMMENT text)
LANGUAGE sql STABLE AS $$
    SELECT s.jyuni, e.kumino, e.lane, e.prejyuni, e.kyogisyano, e.number2, e.kyogisyamei,
           e.syozokumei, s.kiroku, e.openflg, e.syukketu, e.rcomment
    FROM timerace_syukei s
    JOIN timerace_kekka e
      ON e.taikaino = s.taikaino AND e.kyogino = s.kyogino AND e.subno = s.subno
     AND e.roundno = s.roundno AND e.kumino = s.kumino AND e.lane = s.lane
    JOIN timerace_kyogi k
      ON k.taikaino = s.taikaino AND k.kyogino = s.kyogino AND k.subno = s.subno
     AND k.roundno = s.roundno
    WHERE s.taikaino = p_taikaino::integer
      AND s.kyogino = p_kyogino::integer
      AND s.subno = p_subno::integer
      AND s.roundno = p_roundno::integer
      AND k.syumokukubun = p_syumokukubun
      AND k.kirokukubun = p_kirokukubun
    ORDER BY s.jyuni NULLS LAST, e.kumino, e.lane
$$;

CREATE FUNCTION TimeraceTeamMember(p_taikaino text, p_kyogino text, p_subno text, p_roundno text,
                                   p_kumino text, p_lane text)
RETURNS TABLE (SOUJUN integer, KYOGISYAKANA text, KYOGISYAMEI text, SEIBETU text, GAKUNEN text,
               SYOZOKUMEI text)
LANGUAGE sql STABLE AS $$
    SELECT t.soujun, t.kyogisyakana, t.kyogisyamei, t.seibetu, t.gakunen, t.syozokumei
    FROM timerace_member t
    WHERE t.taikaino = p_taikaino::integer
      AND t.kyogino = p_kyogino::integer
      AND t.subno = p_subno::integer
      AND t.roundno = p_roundno::integer
      AND t.kumino = p_kumino::integer
      AND t.lane = p_lane::integer
    ORDER BY t.soujun
$$;

-- 混成競技 -------------------------------------------------------------------------------------

CREATE FUNCTION KonseiKyogi(p_taikaino text)
RETURNS TABLE (KYOGINO integer, KYOGIMEI text)
LANGUAGE sql STABLE AS $$
    SELECT k.kyogino, k.kyogimei
    FROM konsei_kyogi k
    WHERE k.taikaino = p_taikaino::integer
    ORDER BY k.kyogino
$$;

CREATE FUNCTION KonseiSyumoku(p_taikaino text, p_kyogino text)
RETURNS TABLE (SYUMOKUNO integer, SYUMOKUKUBUN text, SYUMOKUMEI text)
LANGUAGE sql STABLE AS $$
    SELECT s.syumokuno, s.syumokukubun, s.syumokumei
    FROM konsei_syumoku s
    WHERE s.taikaino = p_taikaino::integer
      AND s.kyogino = p_kyogino::integer
    ORDER BY s.syumokuno
$$;

CREATE FUNCTION KonseiSyukei(p_taikaino text, p_kyogino text, p_syumokuno text,
                             p_syumokukubun text)
RETURNS TABLE (KYOGISYANO integer, TOKUTEN integer, TOKUTENFLG text)
LANGUAGE sql STABLE AS $$
    SELECT b.kyogisyano, b.tokuten, b.tokutenflg
    FROM konsei_kobetu b
    JOIN konsei_syumoku s
      ON s.taikaino = b.taikaino AND s.kyogino = b.kyogino AND s.syumokuno = b.syumokuno
    WHERE b.taikaino = p_taikaino::integer
      AND b.kyogino = p_kyogino::integer
      AND b.syumokuno = p_syumokuno::integer
      AND s.syumokukubun = p_syumokukubun
    ORDER BY b.kyogisyano
$$;

-- The athletes entered in the first discipline (@first). COMMENTMEI = the comment codes
-- (COMMENTRYAKU) of the COMMENTNOs in RCOMMENT, in the same order.
CREATE FUNCTION KonseiResult(p_taikaino text, p_kyogino text, p_first text)
RETURNS TABLE (JYUNI integer, KYOGISYANO integer, NUMBER2 text, KYOGISYAKANA text,
               KYOGISYAMEI text, SYOZOKUMEI text, KOJINSYOZOKUTIMEI text, TOKUTEN integer,
               RCOMMENT text, COMMENTMEI text)
LANGUAGE sql STABLE AS $$
    SELECT r.jyuni, r.kyogisyano, r.number2, r.kyogisyakana, r.kyogisyamei, r.syozokumei,
           r.kojinsyozokutimei, r.tokuten, r.rcomment,
           coalesce((SELECT string_agg(c.commentryaku, ',' ORDER BY u.ord)
                     FROM unnest(string_to_array(r.rcomment, ',')) WITH ORDINALITY AS u(no, ord)
                     JOIN comment_master c ON c.commentno = u.no), '')
    FROM konsei_result r
    WHERE r.taikaino = p_taikaino::integer
      AND r.kyogino = p_kyogino::integer
      AND EXISTS (SELECT 1
                  FROM konsei_kobetu b
                  WHERE b.taikaino = r.taikaino AND b.kyogino = r.kyogino
                    AND b.kyogisyano = r.kyogisyano
                    AND b.syumokuno = nullif(p_first, '')::integer)
    ORDER BY r.jyuni NULLS LAST, r.kyogisyano
$$;

CREATE FUNCTION KonseiKobetu(p_taikaino text, p_kyogino text, p_kyogisyano text)
RETURNS TABLE (SYUMOKUNO integer, SYUKKETU text, KIROKU numeric(8,3), KIROKUALL text,
               TOKUTEN integer, TOKUTENFLG text)
LANGUAGE sql STABLE AS $$
    SELECT b.syumokuno, b.syukketu, b.kiroku, b.kirokuall, b.tokuten, b.tokutenflg
    FROM konsei_kobetu b
    WHERE b.taikaino = p_taikaino::integer
      AND b.kyogino = p_kyogino::integer
      AND b.kyogisyano = p_kyogisyano::integer
    ORDER BY b.syumokuno
$$;

CREATE FUNCTION Comment(p_commentno text)
RETURNS TABLE (COMMENTNO text, COMMENTRYAKU text, COMMENTMEI text, BUNRUI text)
LANGUAGE sql STABLE AS $$
    SELECT c.commentno, c.commentryaku, c.commentmei, c.bunrui
    FROM comment_master c
    WHERE c.commentno = p_commentno
$$;

-- 対抗戦 ---------------------------------------------------------------------------------------

CREATE FUNCTION TaikouSyukei(p_taikaino text)
RETURNS TABLE (TAIKOSENNO integer, SYUKEIMEI text, HOUHOU text)
LANGUAGE sql STABLE AS $$
    SELECT t.taikosenno, t.syukeimei, t.houhou
    FROM taikou t
    WHERE t.taikaino = p_taikaino::integer
    ORDER BY t.taikosenno
$$;

CREATE FUNCTION TaikouKyogi(p_taikaino text, p_taikosenno text)
RETURNS TABLE (KYOGINO integer, KYOGIMEI text, SYUKEI integer)
LANGUAGE sql STABLE AS $$
    SELECT k.kyogino, k.kyogimei, k.syukei
    FROM taikou_kyogi k
    WHERE k.taikaino = p_taikaino::integer
      AND k.taikosenno = p_taikosenno::integer
    ORDER BY k.kyogino
$$;

-- The three totals procedures return the same columns; each one serves the contests of its HOUHOU.
CREATE TYPE taikou_total AS (SYUKEINO integer, JYUNI integer, SYOZOKUMEI text, SYOZOKUTIMEI text,
                             KOJINSYOZOKUTIMEI text, TOKUTEN numeric(8,2), BONUS numeric(8,2),
                             SANKA numeric(8,2));

CREATE FUNCTION taikou_totals(p_taikaino text, p_taikosenno text, p_houhou text)
RETURNS SETOF taikou_total
LANGUAGE sql STABLE AS $$
    SELECT s.syukeino, s.jyuni, s.syozokumei, s.syozokutimei, s.kojinsyozokutimei, s.tokuten,
           s.bonus, s.sanka
    FROM taikou_syukei s
    JOIN taikou t ON t.taikaino = s.taikaino AND t.taikosenno = s.taikosenno
    WHERE s.taikaino = p_taikaino::integer
      AND s.taikosenno = p_taikosenno::integer
      AND t.houhou = p_houhou
    ORDER BY s.jyuni NULLS LAST, s.syukeino
$$;

CREATE FUNCTION SyozokuSyukei(p_taikaino text, p_taikosenno text) RETURNS SETOF taikou_total
LANGUAGE sql STABLE AS $$ SELECT * FROM taikou_totals(p_taikaino, p_taikosenno, '1') $$;

CREATE FUNCTION SyozokutiSyukei(p_taikaino text, p_taikosenno text) RETURNS SETOF taikou_total
LANGUAGE sql STABLE AS $$ SELECT * FROM taikou_totals(p_taikaino, p_taikosenno, '2') $$;

CREATE FUNCTION KozinsyozokuSyukei(p_taikaino text, p_taikosenno text) RETURNS SETOF taikou_total
LANGUAGE sql STABLE AS $$ SELECT * FROM taikou_totals(p_taikaino, p_taikosenno, '3') $$;

CREATE FUNCTION TaikouKyogibetu(p_taikaino text, p_taikosenno text, p_syukeino text)
RETURNS TABLE (KYOGINO integer, TOKUTEN numeric(8,2))
LANGUAGE sql STABLE AS $$
    SELECT b.kyogino, b.tokuten
    FROM taikou_kyogibetu b
    WHERE b.taikaino = p_taikaino::integer
      AND b.taikosenno = p_taikosenno::integer
      AND b.syukeino = p_syukeino::integer
    ORDER BY b.kyogino
$$;

-- コンディション -------------------------------------------------------------------------------

-- One row per observation day, with the number of observations.
CREATE FUNCTION ConditionCount(p_taikaino text)
RETURNS TABLE (HIDUKE text, CNT integer)
LANGUAGE sql STABLE AS $$
    SELECT w.hiduke, count(*)::integer
    FROM kisyou w
    WHERE w.taikaino = p_taikaino::integer
    GROUP BY w.hiduke
    ORDER BY w.hiduke
$$;

-- @HIDUKE is ConditionCount.HIDUKE as returned (text).
CREATE FUNCTION ConditionList(p_taikaino text, p_hiduke text)
RETURNS TABLE (JIKOKU text, TENKI text, KION numeric(3,1), SITUDO integer, FUSOKU numeric(3,1),
               FUKO text, BASYO text)
LANGUAGE sql STABLE AS $$
    SELECT w.jikoku, w.tenki, w.kion, w.situdo, w.fusoku, w.fuko, w.basyo
    FROM kisyou w
    WHERE w.taikaino = p_taikaino::integer
      AND w.hiduke = p_hiduke
    ORDER BY w.jikoku, w.basyo
$$;

-- 歴代記録 (rows come grouped by KYOGINO, SABUNO) -----------------------------------------------

CREATE FUNCTION RekidaKirokuList_All(p_taikaino text)
RETURNS TABLE (KYOGINO integer, SABUNO integer, REKIDAINO integer, COMMENTRYAKU text,
               SENSYUMEI text, KIROKU text, HIDUKE text)
LANGUAGE sql STABLE AS $$
    SELECT r.kyogino, r.sabuno, r.rekidaino, r.commentryaku, r.sensyumei, r.kiroku, r.hiduke
    FROM rekidai_kiroku r
    WHERE r.taikaino = p_taikaino::integer
    ORDER BY r.kyogino, r.sabuno, r.rekidaino
$$;

CREATE FUNCTION Rekidai_All(p_taikaino text)
RETURNS TABLE (KYOGINO integer, SABUNO integer, REKIDAINO integer, COMMENTRYAKU text,
               SENSYUMEI text, KIROKU numeric(6,0), HIDUKE text)
LANGUAGE sql STABLE AS $$
    SELECT r.kyogino, r.sabuno, r.rekidaino, r.commentryaku, r.sensyumei, r.kiroku, r.hiduke
    FROM rekidai_konsei r
    WHERE r.taikaino = p_taikaino::integer
    ORDER BY r.kyogino, r.sabuno, r.rekidaino
$$;

-- @REKIDAINO is Rekidai_All.REKIDAINO as returned (integer).
CREATE FUNCTION KonseiRekidaiDetails(p_taikaino text, p_rekidaino integer)
RETURNS TABLE (SYUMOKUNO integer, SYUMOKUMEI text, KIROKU text)
LANGUAGE sql STABLE AS $$
    SELECT d.syumokuno, d.syumokumei, d.kiroku
    FROM rekidai_konsei_syumoku d
    WHERE d.taikaino = p_taikaino::integer
      AND d.rekidaino = p_rekidaino
    ORDER BY d.syumokuno
$$;
