-- Database stand-in, sample data: one meet (12, active; a few rows of an earlier meet 11 that the
-- procedures must filter out) with the comments its results use, its timetable and heat results
-- (part 2) and its summaries, weather and all-time records (part 3). Loaded by start.sh after the
-- schema.

INSERT INTO taikai (taikaino, taikaimei, kikan, taikaiflg) VALUES
    (11, '第71回県陸上競技選手権大会', '2025年5月10日～11日', 0),
    (12, '第72回県陸上競技選手権大会', '2026年5月9日～10日', 1);

INSERT INTO comment_master (commentno, commentryaku, commentmei, bunrui) VALUES
    ('1', 'DNS', '欠場', '2'),
    ('2', 'DNF', '途中棄権', '3'),
    ('3', 'DQ', '失格', '3'),
    ('4', 'NM', '記録なし', '3'),
    ('5', 'Q', '着順による通過', '1'),
    ('6', 'q', '記録による通過', '1'),
    ('7', 'GR', '大会新記録', '1'),
    ('8', 'KR', '県新記録', '1');
